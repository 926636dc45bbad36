/*
 * Runs an enumerator step by step inside a coroutine started on the owner, and keeps the latest
 * yielded value in result.
 */
using System.Collections;
using UnityEngine;

public class CoroutineWithData
{
    public Coroutine coroutine { get; private set; }
    public object result;
    private IEnumerator target;
    
    public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
    {
        this.target = target;
        this.coroutine = owner.StartCoroutine(Run());
    }

    private IEnumerator Run()
    {
        while(true)
        {
	        try
	        {
		        if (target.MoveNext() == false)
		        {
			        break;
		        }
	        }
	        catch (System.Exception e)
	        {
		        // Logs only the message and carries on looping. For example, System.Exception:
		        // boom followed by a stack trace gives " boom".
		        string s = e.ToString();
		        int i = s.IndexOf("\r\n  at");
		        if (i>0)
		        {
					s = s.Substring(0,i);
					i = s.IndexOf(":");
					if (i>0)
					{
				        s = s.Substring(i+1);
					}
		        }
		        
		        iseditor.cout(s);
	        }

	        result = target.Current;
            yield return result;
        }
    }
}
