/*
 * Keeps the opened flag in step with the button's rotation: opening turns it -90 degrees about z
 * and closing turns it back, each only when the state changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class inspectorgroup : MonoBehaviour
{
    public Button openclose;
    public Text title;
    public bool opened;

    public void open()
    {

        if(!opened)
        {
            openclose.transform.Rotate(new Vector3(0, 0, -90));
            opened = true;
        }
    }

    public void close()
    {
        if (opened)
        {
            openclose.transform.Rotate(new Vector3(0, 0, 90));
            opened = false;
        }
    }

    public void toggle()
    {
       if (opened)
        {
            close();
        } else
        {
            open();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // The flag is set without rotating, so the button's starting rotation stands for the open
        // pose.
        opened = true;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
