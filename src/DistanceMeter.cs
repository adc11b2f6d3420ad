/*
 * Puts a distance marker on the ground at a landing point, grows its two side bars until they meet
 * nearby geometry, then shows the distance and pays cash for it. Init finds the child objects and
 * starts ShowIndicator, which does all the work over several frames on unscaled time. Distances
 * over 100 m are paid through Manager.points and Manager.points_hit and reported to the current
 * spot's missions.
 */
using UnityEngine;

public class DistanceMeter : MonoBehaviour {

    UnityEngine.UI.Text mText;
    Transform mLeftQuad;
    Transform mRightQuad;
    float mScaleUpSpeed = 35f;

    public void Init(int meters, Vector3 startPos)
    {
        mText = transform.Find("Canvas/Text").GetComponent<UnityEngine.UI.Text>();
        mLeftQuad = transform.Find("leftQuad");
        mRightQuad = transform.Find("rightQuad");

        StartCoroutine(ShowIndicator(meters, startPos));
    }

    System.Collections.IEnumerator ShowIndicator(int meters, Vector3 startPos)
    {
        // find exact position and orientation of indicator, so it doesn't cover curves
        Vector3 rayPos = startPos;
        // The ray starts 1 unit above startPos and reaches 2 units down, so it finds ground within
        // 1 unit of startPos either way; with no hit the marker destroys itself.
        rayPos.y += 1;
        
        // Only bit 0 is set, so the rays hit objects on layer 0 alone.
        int layerMask = 1;
        RaycastHit hitInfo;
        bool rayHit = Physics.Raycast(rayPos, Vector3.down, out hitInfo, 2f, layerMask);
        if (!rayHit)
        {
            Destroy(this.gameObject);
            yield break;
        }
        transform.position = new Vector3(hitInfo.point.x, hitInfo.point.y + 0.01f, hitInfo.point.z);
        // The marker faces along the surface normal and sits 0.01 above the hit point.
        transform.rotation = Quaternion.LookRotation(hitInfo.normal);

        // initially disable text not to block raycasts sent to enviroment
        mText.gameObject.SetActive(false);

        // left quad
        Vector3 rayPosLQ = mLeftQuad.position;
        RaycastHit hitInfoLeftQuad;
        bool rayHitLQ = Physics.Raycast(rayPosLQ, mLeftQuad.transform.rotation * Vector3.right, out hitInfoLeftQuad, 999f, layerMask);
        Debug.DrawLine(rayPosLQ, rayPosLQ + mLeftQuad.transform.rotation * Vector3.right * 20f, rayHitLQ ? Color.red : Color.white, 9999f);
        
        // right quad
        Vector3 rayPosRQ = mRightQuad.position;
        RaycastHit hitInfoRightQuad;
        bool rayHitRQ = Physics.Raycast(rayPosRQ, mRightQuad.transform.rotation * Vector3.left, out hitInfoRightQuad, 999f, layerMask);
        Debug.DrawLine(rayPosRQ, rayPosRQ + mRightQuad.transform.rotation * Vector3.left * 20f, rayHitRQ ? Color.red : Color.white, 9999f);

        float d1 = 0f;
        float d2 = 0f;

        // Each bar's target width is the distance its ray travelled to a hit, capped at 25.
        float maxLeft = Mathf.Clamp(hitInfoLeftQuad.distance, 0f, 25f);
        float maxRight = Mathf.Clamp(hitInfoRightQuad.distance, 0f, 25f);

        while ((d1 < maxLeft) || (d2 < maxRight))
        {
            // Bars grow 35 units per unscaled second, so a 25-wide bar takes about 0.71 s.
            d1 = Mathf.MoveTowards(d1, maxLeft, Time.unscaledDeltaTime * mScaleUpSpeed);
            d2 = Mathf.MoveTowards(d2, maxRight, Time.unscaledDeltaTime * mScaleUpSpeed);

            mLeftQuad.localScale = new Vector3(d1, 1f, 1f);
			mRightQuad.localScale = new Vector3(d2, 1f, 1f);

            yield return null;
        }

        // add distance points

        // 0 - 400 $, for distances 100 - 200 meters
        float t = Mathf.InverseLerp(100f, 200f, meters);
        // Example: 150 m gives t = 0.5 and 200; InverseLerp clamps t, so 100 m or less gives 0 and
        // 200 m or more gives 400.
        float addPoints = Mathf.Lerp(0f, 400f, t);
        addPoints = Mathf.Clamp(addPoints, 0f, 400f); // make sure there are no points for distance < 100m
        int addPointsInt = (int)addPoints;

        mText.gameObject.SetActive(true);
        mText.text = meters.ToString() +"M";

        // add distance points (animation plays inside points_hit script)
        if (addPointsInt > 0)
        {
            // Both calls multiply by the round's kills, so 200 with 2 kills adds and shows 400.
            Manager.points.AddPoints(addPointsInt, startPos);
            Manager.points_hit.AddDistancePoints(addPointsInt);

            // add mission event to spot
            Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Reach_Distance, meters.ToString());
        }
    }
}
