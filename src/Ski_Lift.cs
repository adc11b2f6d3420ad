/*
 * Creates chairsCount chair hooks at Start and spreads them evenly along their animation loop.
 */
using UnityEngine;

public class Ski_Lift : MonoBehaviour 
{
	public int chairsCount = 20;
	public float speed = 1.0f;

	int GetChairHooksCount()
	{
		return transform.childCount;
	}

	void Start () 
	{
		// With 20 chairs this is 0.05, so hook i starts i * 0.05 of the way through the clip.
		float offset = 1.0f / chairsCount;

		for(int i = 0; i < chairsCount; i ++)
		{
			GameObject chairHook = Instantiate(Resources.Load("Prefabs/Misc/chair_hook")) as GameObject;
			chairHook.GetComponent<Chair_Hook>().Init(this, i * offset, speed);
			chairHook.transform.SetParent(transform, false);
		}
	}

}
