/*
 * Shows either the current or the normal child object so the dot reads as selected or not, calling
 * SetActive only when a child's state must change.
 */
using UnityEngine;

public class Dot : MonoBehaviour
{
	public GameObject current;
	public GameObject normal;
	
	public void setCurrent(bool isCurrent)
	{
		if(isCurrent)
		{
			if(!current.activeInHierarchy)
				current.SetActive(true);
			
			if(normal.activeInHierarchy)
				normal.SetActive(false);
		}
		else
		{
			if(current.activeInHierarchy)
				current.SetActive(false);
			
			if(!normal.activeInHierarchy)
				normal.SetActive(true);
		}
	}
}
