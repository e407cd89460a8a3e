/*
 * Shows screenPages one at a time, hiding all of them before showing the next one, and switches
 * every five seconds. After the last page it loads scene 0. The first switch happens after five
 * seconds.
 */
using UnityEngine;

public class PresentationManager : MonoBehaviour
{
	public Transform[] screenPages;
	private float _counter = 0;
	private int _screenIndex = 1;
	
	public void Update()
	{
		if (_counter > 5f)
		{
			for (int i=0; i < screenPages.Length; i++)
			{
				screenPages[i].gameObject.SetActive(false);
			}
			
			if (_screenIndex <= screenPages.Length)
			{
				screenPages[_screenIndex-1].gameObject.SetActive(true);
			}
			else
			{
				Application.LoadLevel(0);
			}
			
			_screenIndex++;
			_counter = 0;
		}
			
		_counter += Time.deltaTime;
	}
}
