using UnityEngine;
using UnityEngine.UI;


public class testdask2 : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
	   // Physics.autoSimulation is global, so it stays on after this scene.
	   Physics.autoSimulation=true;
    }

    // Update is called once per frame
    void Update()
    {
    }
    
    
    
}
