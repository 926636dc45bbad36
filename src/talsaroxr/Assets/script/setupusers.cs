using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SFB;
using TMPro;
using SimpleFileBrowser;
using SimpleFileBrowser.Utilities;

public class setupusers : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
