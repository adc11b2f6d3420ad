/*
 * Places blood splat prefabs as children of this object and removes them all in ClearAll. The
 * ground-snapped overload cycles mSplatLayer through 14 small height steps, and ClearAll resets
 * it.
 */
using UnityEngine;

/// <summary>
/// Class responsible for placing and clearing blood splats
/// </summary>
public class BloodSplats : MonoBehaviour {

	void Start () 
    {
        mSplatLayer = 0;

    }

    
    /// <summary>
    /// Height step index from 0 to 13, advanced by each ground-snapped call whether or not the ray
    /// hits.
    /// </summary>
    int mSplatLayer;
    int mMaxSplats = 4;
    int mSplatLayerMax = 13;
    float mSplatLayerOffset = 0.002f;


	public void AddBloodSplat(Vector3 position, float colSpeed)
    {        
        RaycastHit hitInfo;        
        // Mask 1 limits the 3-unit downward ray to colliders on layer 0.
        int groundMask = 1;
        bool ret = Physics.Raycast(position, Vector3.down, out hitInfo, 3f, groundMask);
        
        if (ret == true)
        {
            GameObject bloodGo = Instantiate(Resources.Load("Prefabs/FX/BloodGround/Blood_Splat_" + Random.Range(0, mMaxSplats))) as GameObject;
            bloodGo.transform.SetParent(transform, false);

            Vector3 finalPos = hitInfo.point;
            // Example: step 5 puts the splat 0.01 + 5 × 0.002 = 0.02 above the hit point, so
            // overlapping splats sit at different heights.
            finalPos.y += 0.01f + mSplatLayer * mSplatLayerOffset;
            bloodGo.transform.position = finalPos;
            bloodGo.transform.rotation = Quaternion.LookRotation(hitInfo.normal);
            bloodGo.transform.GetChild(0).localRotation = Quaternion.Euler(180f, 0f, Random.Range(-180f, 180f));

            // Speed is clamped to 1..40 and mapped to a scale of 1.5..3.1; a speed of 20.5 gives
            // 0.5, so the scale is 2.3.
            float normSpeed = Mathf.InverseLerp(1f, 40f, colSpeed);
            float scale = Mathf.Lerp(1.5f, 3.1f, normSpeed);
            bloodGo.transform.GetChild(0).localScale = new Vector3(scale, scale, 1f);
        }

        mSplatLayer++;
        if (mSplatLayer > mSplatLayerMax)
        {
            mSplatLayer = 0;
        }
    }


    /// <summary>
    /// Places the splat 0.05 above the given point, facing the given normal, with no ray, random
    /// spin, scaling or height step.
    /// </summary>
    public void AddBloodSplat(Vector3 position, Vector3 hitNormal)
    {
        GameObject bloodGo = Instantiate(Resources.Load("Prefabs/FX/BloodGround/Blood_Splat_" + Random.Range(0, mMaxSplats))) as GameObject;
        bloodGo.transform.SetParent(transform, false);

        Vector3 finalPos = position;
        finalPos.y += 0.05f;
        bloodGo.transform.position = finalPos;
        bloodGo.transform.rotation = Quaternion.LookRotation(hitNormal);
    }


    public void ClearAll()
    {
        // Destroy takes effect at the end of the frame, so childCount and the child indices stay
        // fixed while this loop runs.
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        mSplatLayer = 0;
    }
}
