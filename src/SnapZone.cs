using UnityEngine;

public class SnapZone : MonoBehaviour
{
    public bool empty { get; private set; }
    public SnapZone linked { get; private set; }

    public SnapZone()
    {
        empty = true;
    }

    /// <summary>
    /// Snap this zone to another one
    /// </summary>
    /// <param name="to">the one we want to snap</param>
    public void snapTo(SnapZone to)
    {
        //if this is already snapped to something, need to update the state of the snapzone the zone was previously snapped to
        if (!empty)
        {
            linked.linked = null;
            linked.empty = true;
        }

        //the zone we snap to may be snapped to a third one, which must be freed too
        to.detach();

        //snap the point to the other one
        superposeWith(to);

        //update states
        this.empty = false;
        to.empty = false;

        this.linked = to;
        to.linked = this;
    }

    /// <summary>
    /// snap the point to the other one
    /// </summary>
    /// <param name="with"></param>

    public void superposeWith(SnapZone with)
    {
        Transform parent = transform.parent;
        // The zone must have a grandparent. Moving that grandparent under the zone lets the whole
        // piece follow the zone.
        Transform pParent = transform.parent.parent;
        Transform ppParent = pParent.parent;

        //we are going to move the parent object, so we need to disconnect all
        transform.parent = null;
        pParent.parent = transform;

        //updates the position and rotation
        transform.position = with.transform.position;
        // Faces opposite the other zone's forward, so the two openings meet face to face.
        transform.rotation = Quaternion.LookRotation(-with.transform.forward, with.transform.up);

        //and go back to normal
        pParent.parent = ppParent;
        transform.parent = parent;
    }

    public void setPosition(Vector3 pos)
    {
        Transform parent = transform.parent;
        Transform pParent = transform.parent.parent;
        Transform ppParent = pParent.parent;

        //we are going to move the parent object, so we need to disconnect all
        transform.parent = null;
        pParent.parent = transform;

        //updates the position and rotation
        transform.position = pos;

        //and go back to normal
        pParent.parent = ppParent;
        transform.parent = parent;
    }

    public void setForward(Vector3 forw)
    {
        Transform parent = transform.parent;
        Transform pParent = transform.parent.parent;
        Transform ppParent = pParent.parent;

        //we are going to move the parent object, so we need to disconnect all
        transform.parent = null;
        pParent.parent = transform;

        //updates the position and rotation
        transform.forward = forw;

        //and go back to normal
        pParent.parent = ppParent;
        transform.parent = parent;
    }

    /// <summary>
    /// removed the link to this zone
    /// </summary>
    public void detach()
    {
        if (!empty)
        {
            linked.linked = null;
            linked.empty = true;
            empty = true;
            linked = null;
        }
    }
}
