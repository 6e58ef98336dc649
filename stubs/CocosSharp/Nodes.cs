// Stand-in for CocosSharp: the node tree (CCNode, CCLayer, CCScene), its geometry, lifecycle, scheduler and action runner.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CocosSharp
{
    public class CCNode : IDisposable
    {
        // One lock guards every engine list (children, timers, actions, listeners); project code is never called while holding it.
        internal static readonly object Sync = new object();
        internal static CCRect DesignBounds;

        readonly List<CCNode> children = new List<CCNode>();
        readonly List<Timer> timers = new List<Timer>();
        readonly List<RunningAction> actions = new List<RunningAction>();
        internal readonly List<CCEventListener> Listeners = new List<CCEventListener>();
        int zOrder;
        bool inScene, running, paused;
        CCPoint anchorPoint;

        // No virtual member is called here: project overrides may rely on fields their constructors set later.
        public CCNode() { ScaleX = ScaleY = 1; Tag = -1; }

        public CCNode Parent { get; private set; }
        public int Tag { get; set; }
        public string Name { get; set; }
        public CCPoint Position { get; set; }
        public float PositionX { get => Position.X; set => Position = new CCPoint(value, Position.Y); }
        public float PositionY { get => Position.Y; set => Position = new CCPoint(Position.X, value); }
        public float ScaleX { get; set; }
        public float ScaleY { get; set; }
        public float Scale { get => ScaleX; set { ScaleX = value; ScaleY = value; } }
        float rotation;
        public virtual float Rotation { get => rotation; set => rotation = value; }
        /// <summary>
        /// Read-only here and always equal to Rotation, whereas in CocosSharp RotationX has its own
        /// setter and can differ from RotationY.
        /// </summary>
        public float RotationX => Rotation;
        bool visible = true;
        public virtual bool Visible { get => visible; set => visible = value; }
        byte opacity = 255;
        public virtual byte Opacity { get => opacity; set => opacity = value; }
        CCColor3B color = CCColor3B.White;
        public virtual CCColor3B Color { get => color; set => color = value; }
        public CCSize ContentSize { get; set; }
        public CCSize ScaledContentSize => new CCSize(ContentSize.Width * ScaleX, ContentSize.Height * ScaleY);
        public CCPoint AnchorPoint { get => anchorPoint; set => anchorPoint = value; }
        CCPoint AnchorPointInPoints => new CCPoint(anchorPoint.X * ContentSize.Width, anchorPoint.Y * ContentSize.Height);
        public bool IgnoreAnchorPointForPosition { get; set; }
        /// <summary>
        /// Always the static design bounds, the same for every node, rather than bounds derived
        /// from the node's viewport and camera as in CocosSharp.
        /// </summary>
        public CCRect VisibleBoundsWorldspace => DesignBounds;
        public bool IsRunning => running;

        public int ZOrder
        {
            get => zOrder;
            set { lock (Sync) { zOrder = value; if (Parent != null) { Parent.children.Remove(this); Parent.Insert(this); } } }
        }

        // ---- children ----
        public List<CCNode> Children { get { lock (Sync) return new List<CCNode>(children); } }
        public int ChildrenCount { get { lock (Sync) return children.Count; } }

        public void AddChild(CCNode child) => AddChild(child, child?.zOrder ?? 0, child?.Tag ?? -1);
        public void AddChild(CCNode child, int zOrder) => AddChild(child, zOrder, child?.Tag ?? -1);
        public void AddChild(CCNode child, int zOrder, int tag)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            bool added;
            lock (Sync)
            {
                // Adding a node again to its own parent only re-orders it; a node of another parent must be removed first.
                if (child.Parent != null && child.Parent != this) throw new InvalidOperationException("CCNode.AddChild: the child already has another parent");
                added = child.Parent == null;
                children.Remove(child);
                child.Parent = this; child.zOrder = zOrder; child.Tag = tag;
                Insert(child);
            }
            if (added && inScene) child.Attach();
            if (added && running) child.Activate();
        }

        // Children stay ordered by z, then by arrival (a re-ordered child arrives anew).
        void Insert(CCNode child)
        {
            int i = children.Count;
            while (i > 0 && children[i - 1].zOrder > child.zOrder) i--;
            children.Insert(i, child);
        }

        public void ReorderChild(CCNode child, int zOrder) { if (child.Parent == this) child.ZOrder = zOrder; }

        public CCNode GetChildByTag(int tag) { lock (Sync) return children.FirstOrDefault(c => c.Tag == tag); }

        public void RemoveChild(CCNode child, bool cleanup = true)
        {
            lock (Sync)
            {
                if (child == null || child.Parent != this) return;
                children.Remove(child);
                child.Parent = null;
            }
            child.Detached(cleanup);
        }

        public void RemoveFromParent(bool cleanup = true) => Parent?.RemoveChild(this, cleanup);

        public void RemoveAllChildren(bool cleanup = true)
        {
            foreach (var c in Children) RemoveChild(c, cleanup);
        }

        // ---- lifecycle ----
        protected virtual void AddedToScene() { }
        public virtual void OnEnter() { }
        public virtual void OnExit() { }

        // Joins the running scene as cocos does: first AddedToScene for the node and its children (a child added while its
        // parent is in the scene gets it at once), then OnEnter for each, which resumes the node's scheduler, actions and
        // listeners, so a popup that pauses its parent's listeners in AddedToScene still gets its own touches.
        internal void Enter()
        {
            Attach();
            Activate();
        }

        void Attach()
        {
            lock (Sync) { if (inScene || (Parent == null ? !(this is CCScene) : !Parent.inScene)) return; inScene = true; }
            AddedToScene();
            foreach (var c in Children) if (c.Parent == this) c.Attach();
        }

        void Activate()
        {
            lock (Sync) { if (running || !inScene || (Parent != null && !Parent.running && !(this is CCScene))) return; running = true; }
            Resume();
            SetListenersPaused(false, false);
            OnEnter();
            foreach (var c in Children) if (c.Parent == this) c.Activate();
        }

        internal void Exit()
        {
            foreach (var c in Children) c.Exit();
            lock (Sync) { if (!inScene) return; running = false; inScene = false; }
            OnExit();
        }

        internal void Detached(bool cleanup)
        {
            Exit();
            if (cleanup) Cleanup();
        }

        void Cleanup()
        {
            lock (Sync) { actions.Clear(); timers.Clear(); }
            foreach (var c in Children) c.Cleanup();
        }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

        protected virtual void Dispose(bool disposing)
        {
            lock (Sync) { actions.Clear(); timers.Clear(); foreach (var l in Listeners) l.Node = null; Listeners.Clear(); }
        }

        // ---- pause ----
        internal bool IsPaused => paused;
        /// <summary>
        /// Only sets the flag that makes Tick skip this node's timers and actions; its event
        /// listeners keep receiving events, whereas CocosSharp's Pause also pauses the node's
        /// listeners.
        /// </summary>
        public void Pause() { paused = true; }
        /// <summary>
        /// Also unpauses actions that were added paused, but leaves the node's listeners as they
        /// are, whereas CocosSharp's Resume also resumes them; only Activate unpauses listeners
        /// here.
        /// </summary>
        public void Resume() { paused = false; lock (Sync) foreach (var a in actions) a.Paused = false; }

        // ---- geometry ----
        internal struct Affine
        {
            public float A, B, C, D, Tx, Ty;
            public static readonly Affine Identity = new Affine { A = 1, D = 1 };
            public CCPoint Apply(CCPoint p) => new CCPoint(A * p.X + C * p.Y + Tx, B * p.X + D * p.Y + Ty);
            // this, then outer
            public Affine Then(Affine o) => new Affine
            {
                A = o.A * A + o.C * B, B = o.B * A + o.D * B, C = o.A * C + o.C * D, D = o.B * C + o.D * D,
                Tx = o.A * Tx + o.C * Ty + o.Tx, Ty = o.B * Tx + o.D * Ty + o.Ty
            };
            public Affine Inverse()
            {
                float det = A * D - B * C; if (det == 0) return Identity;
                var r = new Affine { A = D / det, B = -B / det, C = -C / det, D = A / det };
                r.Tx = -(r.A * Tx + r.C * Ty); r.Ty = -(r.B * Tx + r.D * Ty);
                return r;
            }
            public CCRect Apply(CCRect r)
            {
                var pts = new[] { Apply(r.Origin), Apply(new CCPoint(r.MaxX, r.MinY)), Apply(new CCPoint(r.MinX, r.MaxY)), Apply(new CCPoint(r.MaxX, r.MaxY)) };
                float x0 = pts.Min(p => p.X), y0 = pts.Min(p => p.Y);
                return new CCRect(x0, y0, pts.Max(p => p.X) - x0, pts.Max(p => p.Y) - y0);
            }
        }

        // Position places the anchor point; Rotation is clockwise in degrees.
        internal Affine NodeToParent()
        {
            double rad = -Rotation * Math.PI / 180;
            float c = (float)Math.Cos(rad), s = (float)Math.Sin(rad);
            var m = new Affine { A = c * ScaleX, B = s * ScaleX, C = -s * ScaleY, D = c * ScaleY };
            var ap = AnchorPointInPoints; var pos = IgnoreAnchorPointForPosition ? Position + ap : Position;
            m.Tx = pos.X - (m.A * ap.X + m.C * ap.Y); m.Ty = pos.Y - (m.B * ap.X + m.D * ap.Y);
            return m;
        }

        internal Affine NodeToWorld()
        {
            var m = NodeToParent();
            for (var p = Parent; p != null; p = p.Parent) m = m.Then(p.NodeToParent());
            return m;
        }

        CCRect LocalRect => new CCRect(0, 0, ContentSize.Width, ContentSize.Height);
        public CCRect BoundingBox => NodeToParent().Apply(LocalRect);
        public CCRect BoundingBoxTransformedToParent => BoundingBox;
        public CCRect BoundingBoxTransformedToWorld => NodeToWorld().Apply(LocalRect);
        public CCPoint PositionWorldspace => Parent == null ? Position : Parent.ConvertToWorldspace(Position);
        public CCPoint ConvertToWorldspace(CCPoint p) => NodeToWorld().Apply(p);
        public CCPoint ConvertToNodeSpace(CCPoint p) => NodeToWorld().Inverse().Apply(p);

        // ---- scheduler ----
        sealed class Timer
        {
            public Action<float> Callback;
            public float Interval, Delay, Elapsed;
            public uint Repeat, Done;
            public bool Forever, UseDelay;
        }

        // firstTime: the delay before the first call.
        public void Schedule(Action<float> selector, float interval = 0, float firstTime = 0) => Schedule(selector, interval, uint.MaxValue, firstTime);
        public void Schedule(Action<float> selector, float interval, uint repeat, float delay)
        {
            if (selector == null) throw new ArgumentNullException(nameof(selector));
            lock (Sync)
            {
                var t = timers.FirstOrDefault(x => x.Callback == selector);
                if (t == null) timers.Add(t = new Timer { Callback = selector });
                t.Interval = interval; t.Delay = delay; t.Repeat = repeat; t.Forever = repeat == uint.MaxValue;
                t.UseDelay = delay > 0; t.Elapsed = 0; t.Done = 0;
            }
        }
        public void ScheduleOnce(Action<float> selector, float delay) => Schedule(selector, 0, 0, delay);
        public void Unschedule(Action<float> selector) { lock (Sync) timers.RemoveAll(t => t.Callback == selector); }
        public void UnscheduleAll() { lock (Sync) timers.Clear(); }

        // One frame for this node: its timers, then its actions. The engine's state is updated before each project call.
        internal void Tick(float dt)
        {
            if (paused || !running) return;
            Timer[] ts; lock (Sync) ts = timers.ToArray();
            foreach (var t in ts)
            {
                float arg;
                lock (Sync)
                {
                    if (!timers.Contains(t) || paused || !running) continue;
                    t.Elapsed += dt;
                    if (t.UseDelay) { if (t.Elapsed < t.Delay) continue; arg = t.Elapsed; t.Elapsed -= t.Delay; t.UseDelay = false; }
                    else { if (t.Elapsed < t.Interval) continue; arg = t.Elapsed; t.Elapsed = 0; }
                    if (!t.Forever && t.Done++ >= t.Repeat) timers.Remove(t);
                }
                t.Callback(arg);
            }
            RunningAction[] acts; lock (Sync) acts = actions.ToArray();
            foreach (var a in acts)
            {
                lock (Sync) if (!actions.Contains(a) || a.Paused || paused || !running) continue;
                bool done = a.State.Step(dt) >= 0;
                if (done) lock (Sync) actions.Remove(a);
            }
        }

        // ---- actions ----
        sealed class RunningAction { public ActionState State; public bool Paused; }

        public void AddAction(CCAction action, bool paused = false)
        {
            var state = action.Start(this);
            lock (Sync) actions.Add(new RunningAction { State = state, Paused = paused });
        }
        public void RunAction(CCAction action) => AddAction(action);
        public void RunActions(params CCFiniteTimeAction[] actions) => AddAction(new CCSequence(actions));
        public void RepeatForever(params CCFiniteTimeAction[] actions) => AddAction(new CCRepeatForever(actions));
        public void StopAllActions() { lock (Sync) actions.Clear(); }
        public int NumberOfRunningActions { get { lock (Sync) return actions.Count; } }

        // ---- event listeners ----
        public void AddEventListener(CCEventListener listener) => AddEventListener(listener, this);
        public void AddEventListener(CCEventListener listener, CCNode node)
        {
            lock (Sync)
            {
                listener.Node?.Listeners.Remove(listener);
                listener.Node = node;
                node.Listeners.Add(listener);
            }
        }
        public void PauseListeners(bool recursive = false) => SetListenersPaused(true, recursive);
        public void ResumeListeners(bool recursive = false) => SetListenersPaused(false, recursive);
        void SetListenersPaused(bool value, bool recursive)
        {
            lock (Sync) foreach (var l in Listeners) l.Paused = value;
            if (recursive) foreach (var c in Children) c.SetListenersPaused(value, true);
        }

        // Draw order: children with negative z, the node itself, then the other children.
        internal void CollectDrawOrder(List<CCNode> into)
        {
            var cs = Children; int i = 0;
            for (; i < cs.Count && cs[i].zOrder < 0; i++) cs[i].CollectDrawOrder(into);
            into.Add(this);
            for (; i < cs.Count; i++) cs[i].CollectDrawOrder(into);
        }

        internal bool IsShown { get { for (var n = this; n != null; n = n.Parent) if (!n.Visible) return false; return running; } }
    }

    public class CCLayer : CCNode
    {
        public CCLayer() { ContentSize = DesignBounds.Size; }
    }

    public class CCScene : CCNode
    {
        public CCScene() { ContentSize = DesignBounds.Size; }
        /// <summary>
        /// The game view argument is ignored: the scene's size comes only from the static design
        /// bounds, whereas CocosSharp takes the scene's viewport from the view it is given.
        /// </summary>
        public CCScene(CCGameView gameView) : this() { }
    }
}
