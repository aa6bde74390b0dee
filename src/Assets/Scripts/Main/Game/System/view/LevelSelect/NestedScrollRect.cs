/*
 * Lets a scroll view inside another scroll view pass drags along the axis it cannot scroll up to
 * its ancestors, so a vertical list inside a horizontal pager still swipes pages. FindInterface
 * supplies the upward search. NestedScrollRect decides the route once per drag in OnBeginDrag and
 * keeps it until OnEndDrag.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class FindInterface {
    /// <summary>
    /// Walks every ancestor up to the root and calls action on each component that implements T, so
    /// more than one handler can receive the event.
    /// </summary>
    public static void DoParentEventSystemHandler<T>(this Transform self, Action<T> action) where T : IEventSystemHandler {
        for(var parent = self.transform.parent; parent != null; parent = parent.parent) {
            var components = parent.GetComponents<Component>();
            foreach(var component in components) {
                if(component is T) {
                    action((T)(IEventSystemHandler)component);
                }
            }
        }
    }
}

public class NestedScrollRect: ScrollRect {
    bool routeToParent;

    public override void OnInitializePotentialDrag(PointerEventData eventData) {
        // Ancestors always get the potential-drag call as well as this rect, since the route is
        // not known until the drag begins.
        transform.DoParentEventSystemHandler<IInitializePotentialDragHandler>(parent => {
            parent.OnInitializePotentialDrag(eventData);
        });
        base.OnInitializePotentialDrag(eventData);
    }

    public override void OnDrag(PointerEventData eventData) {
        if(routeToParent) {
            transform.DoParentEventSystemHandler<IDragHandler>(parent => {
                parent.OnDrag(eventData);
            });
        }
        else {
            base.OnDrag(eventData);
        }
    }

    public override void OnBeginDrag(PointerEventData eventData) {
        // Decided from the first drag delta. A mostly horizontal move on a rect that cannot scroll
        // horizontally goes to the parent, and likewise for vertical. Equal deltas are handled
        // here.
        if(!horizontal && Math.Abs(eventData.delta.x) > Math.Abs(eventData.delta.y)) {
            routeToParent = true;
        }
        else if(!vertical && Math.Abs(eventData.delta.x) < Math.Abs(eventData.delta.y)) {
            routeToParent = true;
        }
        else {
            routeToParent = false;
        }
        if(routeToParent) {
            transform.DoParentEventSystemHandler<IBeginDragHandler>(parent => {
                parent.OnBeginDrag(eventData);
            });
        }
        else {
            base.OnBeginDrag(eventData);
        }
    }

    public override void OnEndDrag(PointerEventData eventData) {
        if(routeToParent) {
            transform.DoParentEventSystemHandler<IEndDragHandler>(parent => {
                parent.OnEndDrag(eventData);
            });
            // Cleared so that the next gesture decides afresh.
            routeToParent = false;
        }
        else {
            base.OnEndDrag(eventData);
        }
    }
}
