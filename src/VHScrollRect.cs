/*
 * A ScrollRect nested inside another scroll view that decides, when a drag begins, which of the
 * two owns the gesture. OnBeginDrag compares the first touch's movement. Movement along its own
 * axis scrolls this view; otherwise the begin, drag and end events go to parentScroll and, when it
 * is set, to loopView. isSelf carries that choice from OnBeginDrag to the OnDrag and OnEndDrag
 * calls that follow.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SuperScrollView;

public class VHScrollRect : ScrollRect {

    public ScrollRect parentScroll;
    public LoopListView2 loopView;
    public bool isVertical;
    private bool isSelf;

    protected override void Start()
    {
        base.Start();
        // isVertical is copied once, at Start, from the ScrollRect's vertical flag.
        isVertical = vertical;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        Vector2 deltaPos = Input.GetTouch(0).deltaPosition;
        if (isVertical)
        {
            // Ties, where the x and y movement are equal, go to the parent in both orientations.
            if (Mathf.Abs(deltaPos.x) < Mathf.Abs(deltaPos.y))
            {
                isSelf = true;
                base.OnBeginDrag(eventData);
            }
            else {
                isSelf = false;
                parentScroll.OnBeginDrag(eventData);
                if (loopView != null)
                {
                    loopView.OnBeginDrag(eventData);
                }
            }
        }
        else
        {
            if (Mathf.Abs(deltaPos.x) > Mathf.Abs(deltaPos.y))
            {
                isSelf = true;
                base.OnBeginDrag(eventData);
            }
            else {
                isSelf = false;
                parentScroll.OnBeginDrag(eventData);
                if (loopView != null)
                {
                    loopView.OnBeginDrag(eventData);
                }
            }
        }
        
    }

    public override void OnDrag(PointerEventData eventData)
    {
        
        if (isSelf)
        {
            base.OnDrag(eventData);
        }
        else {
            parentScroll.OnDrag(eventData);
            if (loopView != null)
            {
                loopView.OnDrag(eventData);
            }
            
        }
        
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (isSelf)
        {
            base.OnEndDrag(eventData);
        }
        else {
            // On end, loopView is told before parentScroll, the reverse of the order used for
            // begin and drag.
            if (loopView != null)
            {
                loopView.OnEndDrag(eventData);
            }
            parentScroll.OnEndDrag(eventData);
        }
        
    }
}
