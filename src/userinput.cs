using UnityEngine;

// Parent of the block editor's value input and drop-down: tells iseditor whether the pointer is over the scrollbar
// of the open drop-down list (so that a click there does not close the list); the scrollbar's pointer enter/exit
// triggers call the two methods.
public class userinput : MonoBehaviour
{
	public bool overdropdownscrollbar;

	public void onenterscrollbar()
	{
		overdropdownscrollbar=true;
	}

	public void onexitscrollbar()
	{
		overdropdownscrollbar=false;
	}
}
