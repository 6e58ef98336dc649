// Stand-in for CocosSharp: touches, touch event listeners and their dispatch (front-most node first).
using System;
using System.Collections.Generic;
using System.Linq;

namespace CocosSharp
{
    public class CCTouch
    {
        internal CCTouch(int id, CCPoint location) { Id = id; Location = PreviousLocation = StartLocation = location; }
        public int Id { get; }
        public CCPoint Location { get; internal set; }
        public CCPoint PreviousLocation { get; internal set; }
        public CCPoint StartLocation { get; }
        public CCPoint Delta => Location - PreviousLocation;
        // Screen coordinates have y pointing down.
        public CCPoint LocationOnScreen => new CCPoint(Location.X, CCNode.DesignBounds.Size.Height - Location.Y);
    }

    public class CCEvent
    {
        public CCNode CurrentTarget { get; internal set; }
    }

    public abstract class CCEventListener : IDisposable
    {
        internal CCNode Node;
        internal bool Paused;
        public bool IsEnabled { get; set; } = true;
        public void Dispose() { lock (CCNode.Sync) { Node?.Listeners.Remove(this); Node = null; } }
    }

    public class CCEventListenerTouchAllAtOnce : CCEventListener
    {
        public Action<List<CCTouch>, CCEvent> OnTouchesBegan { get; set; }
        public Action<List<CCTouch>, CCEvent> OnTouchesMoved { get; set; }
        public Action<List<CCTouch>, CCEvent> OnTouchesEnded { get; set; }
        public Action<List<CCTouch>, CCEvent> OnTouchesCancelled { get; set; }
    }

    public class CCEventListenerTouchOneByOne : CCEventListener
    {
        internal readonly HashSet<CCTouch> Claimed = new HashSet<CCTouch>();
        public bool IsSwallowTouches { get; set; }
        public Func<CCTouch, CCEvent, bool> OnTouchBegan { get; set; }
        public Action<CCTouch, CCEvent> OnTouchMoved { get; set; }
        public Action<CCTouch, CCEvent> OnTouchEnded { get; set; }
        public Action<CCTouch, CCEvent> OnTouchCancelled { get; set; }
    }

    internal enum TouchPhase { Began, Moved, Ended }

    internal static class TouchDispatcher
    {
        // Listeners of the scene that may get touches now, front-most first (reverse draw order).
        static List<CCEventListener> Active(CCScene scene)
        {
            var nodes = new List<CCNode>();
            scene.CollectDrawOrder(nodes);
            nodes.Reverse();
            var result = new List<CCEventListener>();
            foreach (var n in nodes)
            {
                if (!n.IsShown || n.IsPaused) continue;
                lock (CCNode.Sync) result.AddRange(n.Listeners.Where(l => l.IsEnabled && !l.Paused));
            }
            return result;
        }

        // As in CocosSharp, a listener is asked again when its turn comes: one whose node left the scene during this
        // dispatch (a popup that closed itself, say) gets no more of the touch.
        static bool Live(CCEventListener l) { lock (CCNode.Sync) return l.Node != null && l.Node.IsRunning; }

        // One-by-one listeners first (a claimed touch goes to its claimer; a swallowing claimer keeps it),
        // then all-at-once listeners get the touches that were not swallowed.
        public static void Dispatch(CCScene scene, TouchPhase phase, CCTouch touch)
        {
            if (scene == null) return;
            var listeners = Active(scene);
            var ev = new CCEvent();
            bool swallowed = false;
            foreach (var l in listeners.OfType<CCEventListenerTouchOneByOne>())
            {
                if (!Live(l)) continue;
                ev.CurrentTarget = l.Node;
                bool claimed;
                if (phase == TouchPhase.Began)
                {
                    claimed = l.OnTouchBegan != null && l.OnTouchBegan(touch, ev);
                    if (claimed) lock (CCNode.Sync) l.Claimed.Add(touch);
                }
                else
                {
                    lock (CCNode.Sync) { claimed = l.Claimed.Contains(touch); if (claimed && phase == TouchPhase.Ended) l.Claimed.Remove(touch); }
                    if (claimed) (phase == TouchPhase.Moved ? l.OnTouchMoved : l.OnTouchEnded)?.Invoke(touch, ev);
                }
                if (claimed && l.IsSwallowTouches) { swallowed = true; break; }
            }
            if (phase == TouchPhase.Ended)
                lock (CCNode.Sync) foreach (var l in listeners.OfType<CCEventListenerTouchOneByOne>()) l.Claimed.Remove(touch);
            if (swallowed) return;
            foreach (var l in listeners.OfType<CCEventListenerTouchAllAtOnce>())
            {
                if (!Live(l)) continue;
                var handler = phase == TouchPhase.Began ? l.OnTouchesBegan : phase == TouchPhase.Moved ? l.OnTouchesMoved : l.OnTouchesEnded;
                ev.CurrentTarget = l.Node;
                handler?.Invoke(new List<CCTouch> { touch }, ev);
            }
        }
    }
}
