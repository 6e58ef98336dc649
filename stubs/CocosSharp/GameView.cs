// Stand-in for CocosSharp: CCGameView, the Android view that runs the scene; the host drives its frames and touches.
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public class CCGameView : Android.Views.SurfaceView
    {
        readonly Dictionary<int, CCTouch> touches = new Dictionary<int, CCTouch>();

        public event EventHandler ViewCreated;

        // Also the visible bounds (0, 0, W, H) of every node.
        public CCSize DesignResolution
        {
            get => CCNode.DesignBounds.Size;
            set => CCNode.DesignBounds = new CCRect(0, 0, value.Width, value.Height);
        }

        public CCScene RunningScene { get; private set; }

        public void RaiseViewCreated() => ViewCreated?.Invoke(this, EventArgs.Empty);

        public void RunWithScene(CCScene scene)
        {
            var old = RunningScene;
            if (old == scene) return;
            RunningScene = scene;
            old?.Detached(true);
            scene?.Enter();
        }

        // One frame: scheduled callbacks and actions of every node of the running scene (paused nodes skip theirs).
        public void Tick(float dt)
        {
            var scene = RunningScene;
            if (scene == null) return;
            var nodes = new List<CCNode>();
            scene.CollectDrawOrder(nodes);
            foreach (var n in nodes) n.Tick(dt);
        }

        public void TouchBegan(int id, CCPoint location)
        {
            var t = new CCTouch(id, location);
            lock (touches) touches[id] = t;
            TouchDispatcher.Dispatch(RunningScene, TouchPhase.Began, t);
        }

        public void TouchMoved(int id, CCPoint location)
        {
            CCTouch t;
            lock (touches) if (!touches.TryGetValue(id, out t)) return;
            t.PreviousLocation = t.Location; t.Location = location;
            TouchDispatcher.Dispatch(RunningScene, TouchPhase.Moved, t);
        }

        public void TouchEnded(int id, CCPoint location)
        {
            CCTouch t;
            lock (touches) { if (!touches.TryGetValue(id, out t)) return; touches.Remove(id); }
            t.PreviousLocation = t.Location; t.Location = location;
            TouchDispatcher.Dispatch(RunningScene, TouchPhase.Ended, t);
        }
    }
}
