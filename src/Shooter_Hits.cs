using UnityEngine;

public partial class Shooter
{
    /// <summary>
    /// The nearest hit that is a ragdoll part of a jumper: under a root named "Jumper", with a
    /// Rigidbody of its own.
    /// </summary>
    private GameObject GetClosestRagdollHit(RaycastHit[] hits, out float nearestDepth, out Vector3 point, out Vector3 normal)
    {
        GameObject nearest = null;
        nearestDepth = Mathf.Infinity;
        point = Vector3.zero;
        normal = Vector3.zero;

        for (int i = 0; i < hits.Length; i++)
        {
            GameObject part = hits[i].collider.gameObject;
            if (part.transform.root.gameObject.name != "Jumper" || part.GetComponent<Rigidbody>() == null)
                continue;

            if (hits[i].distance < nearestDepth)
            {
                nearestDepth = hits[i].distance;
                point = hits[i].point;
                normal = hits[i].normal;
                nearest = part;
            }
        }

        return nearest;
    }
}
