using UnityEngine;

/// <summary>
/// Waypoint queries for AI karts; every method expects the waypoints as children of the active
/// terrain's first child, in track order.
/// </summary>
public class WaypointController : MonoBehaviour {
    //selecting kart controller script
    KartController KartController;

    //component within the kart to allow certain forces to be applied
    Rigidbody KartRB;

    // Use this for initialization
    void Start()
    {
        // Needs a KartController with a Rigidbody on this object or a parent, or Start throws.
        KartController = this.gameObject.GetComponentInParent<KartController>();
        KartRB = KartController.GetComponent<Rigidbody>();
        KartRB.freezeRotation = false;
    }

    public int GetClosestId(Vector3 CurPos)
    {
        //locates the terrain object so it knows where the parent of all waypoints are
        //selects the parent
        GameObject parent = Terrain.activeTerrain.gameObject;
        Transform waypoints = parent.transform.GetChild(0);

        //sets the referneces for the next routne to find the closest waypoint
        int closestId = 0;
        // Waypoints 33 units or farther away are ignored, so with none in range the result is 0.
        float closestDist = 33.0f;

        //goes through all waypoint arrays to find the closest one to the kart
        for (int i = 0; i < waypoints.transform.childCount; i++)
        {
            //selects each waypoint arrary, gets it's position
            Transform testWp = waypoints.transform.GetChild(i);
            float testDist = Vector3.Distance(testWp.position, CurPos);

            //selects the closest waypoint array
            if (testDist < closestDist)
            {
                closestDist = testDist;
                closestId = i;
            }
        }

        //returns the id of the closest waypoint
        return closestId;
    }

    public int GetNextId(Vector3 CurPos, int CurId)
    {
        //locates the terrain object so it knows where the parent of all waypoints are
        //selects the parent
        GameObject parent = Terrain.activeTerrain.gameObject;
        Transform waypoints = parent.transform.GetChild(0);

        Transform current = waypoints.transform.GetChild(CurId);

        float distance = Vector3.Distance(current.position, CurPos);

        int nextId = CurId;

        // Within 27 units of the current waypoint the kart moves on to the next, wrapping from the
        // last back to 0.
        if (distance < 27.0f)
        {
            nextId++;
            nextId = (int)Mathf.Repeat(nextId, waypoints.transform.childCount);
        }

        return nextId;
    }

    public Transform GetPositionAndNormal(int Id)
    {
        //locates the terrain object so it knows where the parent of all waypoints are
        //selects the parent
        GameObject parent = Terrain.activeTerrain.gameObject;
        Transform waypoints = parent.transform.GetChild(0);

        //allows the user to select the waypoint by their ID
        Id = (int)Mathf.Repeat(Id, waypoints.transform.childCount);
        int idTo = (int)Mathf.Repeat(Id + 1, waypoints.transform.childCount);

        //assigns each waypoint to a local variable
        Transform cur = waypoints.transform.GetChild(Id);
        Transform to = waypoints.transform.GetChild(idTo);

        //raycast point to tell the program where the curve of the track is
        RaycastHit carHit;
        // Casts from 1000 units above the waypoint down to 1000 below it to find the ground normal
        // under it, used as the up direction.
        Physics.Linecast(cur.position + new Vector3(0, 1000.0f, 0), cur.position - new Vector3(0, 1000.0f, 0), out carHit);

        //make a direction between point X and point Y
        Vector3 difference = to.position - cur.position;

        //store rotation
        Quaternion rotation = default(Quaternion);
        rotation.SetLookRotation(difference, carHit.normal);

        // This is the waypoint's own transform, so setting its rotation changes the waypoint in
        // the scene.
        cur.rotation = rotation;

        return cur;
    }

    /// <summary>
    /// Sums heading changes over waypoint triples moving two points per step, so 3 iterations from
    /// 0 use triples (0,1,2), (2,3,4), (4,5,6).
    /// </summary>
    public float GetCurve(int start, int iterations)
    {
        float curve = 0;

        //locates the terrain object so it knows where the parent of all waypoints are
        //selects the parent
        GameObject parent = Terrain.activeTerrain.gameObject;
        Transform waypoints = parent.transform.GetChild(0);
        int childs = waypoints.transform.childCount;

        int iteratorOne = (int)Mathf.Repeat(start, childs);
        int iteratorTwo = (int)Mathf.Repeat(start + 1, childs);
        int iteratorThree = (int)Mathf.Repeat(start + 2, childs);

        for (int i = 0; i < iterations; i++)
        {
            Vector3 p1 = waypoints.transform.GetChild(iteratorOne).position;
            // Flattening to y = 0 measures only the turn in the horizontal plane.
            p1.y = 0;

            Vector3 p2 = waypoints.transform.GetChild(iteratorTwo).position;
            p2.y = 0;

            Vector3 p3 = waypoints.transform.GetChild(iteratorThree).position;
            p3.y = 0;

            //The difference between the angle of two vectors is the difference between the angles of each vector, wrapped into -pi..pi
            curve = curve + (Mathf.Repeat(Mathf.Atan2(p2.z - p1.z, p2.x - p1.x) - Mathf.Atan2(p3.z - p1.z, p3.x - p1.x) + Mathf.PI, 2 * Mathf.PI) - Mathf.PI);

            iteratorOne = (int)Mathf.Repeat(iteratorOne + 2, childs);
            iteratorTwo = (int)Mathf.Repeat(iteratorTwo + 2, childs);
            iteratorThree = (int)Mathf.Repeat(iteratorThree + 2, childs);
        }

        return curve;
    }

    public Vector3 GetAsVector3(int id)
    {
        //locates the terrain object so it knows where the parent of all waypoints are
        //selects the parent
        GameObject parent = Terrain.activeTerrain.gameObject;
        Transform waypoints = parent.transform.GetChild(0);

        // Unlike the other lookups this index is not wrapped, so it must be within the child
        // count.
        Transform waypoint = waypoints.transform.GetChild(id);

        return waypoint.position;
    }
}
