// Stand-in for CocosSharp: actions (move, rotate, scale, fade, tint, progress, sequences, eases...) run over time by the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CocosSharp
{
    // The per-run state of an action on one node; action objects stay unchanged so one can run on several nodes.
    // Step returns a negative number while running, else the time left over after it finished.
    internal abstract class ActionState
    {
        public abstract float Step(float dt);
    }

    sealed class TweenState : ActionState
    {
        readonly float duration; readonly Action<float> update; float elapsed;
        public TweenState(float duration, Action<float> update) { this.duration = duration; this.update = update; }
        public override float Step(float dt)
        {
            elapsed += dt;
            update(duration > 0 ? CCMathHelper.Clamp(elapsed / duration, 0, 1) : 1);
            return elapsed >= duration ? elapsed - duration : -1;
        }
    }

    sealed class InstantState : ActionState
    {
        Action run;
        public InstantState(Action run) { this.run = run; }
        public override float Step(float dt) { var r = run; run = null; r?.Invoke(); return dt; }
    }

    public abstract class CCAction
    {
        internal abstract ActionState Start(CCNode target);
    }

    public abstract class CCFiniteTimeAction : CCAction
    {
        protected CCFiniteTimeAction(float duration) { Duration = duration; }
        public float Duration { get; }
        public virtual CCFiniteTimeAction Reverse() => throw new NotSupportedException(GetType().Name + " cannot be reversed");
    }

    public class CCMoveTo : CCFiniteTimeAction
    {
        readonly CCPoint end;
        public CCMoveTo(float duration, CCPoint position) : base(duration) { end = position; }
        internal override ActionState Start(CCNode target) { var s = target.Position; return new TweenState(Duration, t => target.Position = s + (end - s) * t); }
    }

    public class CCMoveBy : CCFiniteTimeAction
    {
        readonly CCPoint delta;
        public CCMoveBy(float duration, CCPoint delta) : base(duration) { this.delta = delta; }
        internal override ActionState Start(CCNode target) { var s = target.Position; return new TweenState(Duration, t => target.Position = s + delta * t); }
        public override CCFiniteTimeAction Reverse() => new CCMoveBy(Duration, -delta);
    }

    public class CCRotateTo : CCFiniteTimeAction
    {
        readonly float angle;
        public CCRotateTo(float duration, float angle) : base(duration) { this.angle = angle; }
        internal override ActionState Start(CCNode target)
        {
            float s = target.Rotation % 360, d = (angle - s) % 360;
            if (d > 180) d -= 360; else if (d < -180) d += 360;
            return new TweenState(Duration, t => target.Rotation = s + d * t);
        }
    }

    public class CCRotateBy : CCFiniteTimeAction
    {
        readonly float angle;
        public CCRotateBy(float duration, float deltaAngle) : base(duration) { angle = deltaAngle; }
        internal override ActionState Start(CCNode target) { var s = target.Rotation; return new TweenState(Duration, t => target.Rotation = s + angle * t); }
        public override CCFiniteTimeAction Reverse() => new CCRotateBy(Duration, -angle);
    }

    public class CCScaleTo : CCFiniteTimeAction
    {
        readonly float sx, sy;
        public CCScaleTo(float duration, float scale) : this(duration, scale, scale) { }
        public CCScaleTo(float duration, float scaleX, float scaleY) : base(duration) { sx = scaleX; sy = scaleY; }
        internal override ActionState Start(CCNode target)
        {
            float x = target.ScaleX, y = target.ScaleY;
            return new TweenState(Duration, t => { target.ScaleX = x + (sx - x) * t; target.ScaleY = y + (sy - y) * t; });
        }
    }

    public class CCFadeIn : CCFiniteTimeAction
    {
        public CCFadeIn(float duration) : base(duration) { }
        internal override ActionState Start(CCNode target) => Fade(target, Duration, 255);
        public override CCFiniteTimeAction Reverse() => new CCFadeOut(Duration);
        internal static ActionState Fade(CCNode target, float duration, byte to)
        {
            var s = target.Opacity;
            return new TweenState(duration, t => target.Opacity = (byte)Math.Round(s + (to - s) * t));
        }
    }

    public class CCFadeOut : CCFiniteTimeAction
    {
        public CCFadeOut(float duration) : base(duration) { }
        internal override ActionState Start(CCNode target) => CCFadeIn.Fade(target, Duration, 0);
    }

    public class CCTintTo : CCFiniteTimeAction
    {
        readonly CCColor3B to;
        public CCTintTo(float duration, byte red, byte green, byte blue) : base(duration) { to = new CCColor3B(red, green, blue); }
        internal override ActionState Start(CCNode target)
        {
            var s = target.Color;
            byte Mix(byte a, byte b, float t) => (byte)Math.Round(a + (b - a) * t);
            return new TweenState(Duration, t => target.Color = new CCColor3B(Mix(s.R, to.R, t), Mix(s.G, to.G, t), Mix(s.B, to.B, t)));
        }
    }

    public class CCProgressFromTo : CCFiniteTimeAction
    {
        readonly float from, to;
        public CCProgressFromTo(float duration, float fromPercentage, float toPercentage) : base(duration) { from = fromPercentage; to = toPercentage; }
        internal override ActionState Start(CCNode target)
        {
            var p = target as CCProgressTimer;
            return new TweenState(Duration, t => { if (p != null) p.Percentage = from + (to - from) * t; });
        }
    }

    public class CCCallFunc : CCFiniteTimeAction
    {
        readonly Action func;
        public CCCallFunc(Action selector) : base(0) { func = selector; }
        internal override ActionState Start(CCNode target) => new InstantState(func);
    }

    public class CCRemoveSelf : CCFiniteTimeAction
    {
        readonly bool cleanup;
        public CCRemoveSelf(bool cleanup = true) : base(0) { this.cleanup = cleanup; }
        internal override ActionState Start(CCNode target) => new InstantState(() => target.RemoveFromParent(cleanup));
    }

    public class CCSequence : CCFiniteTimeAction
    {
        readonly CCFiniteTimeAction[] items;
        public CCSequence(params CCFiniteTimeAction[] actions) : base(actions.Sum(a => a.Duration)) { items = actions.ToArray(); }
        internal override ActionState Start(CCNode target) => new State(items, target);
        public override CCFiniteTimeAction Reverse() => new CCSequence(items.Reverse().Select(a => a.Reverse()).ToArray());

        // Each item starts when the one before it ends, with the leftover time.
        sealed class State : ActionState
        {
            readonly CCFiniteTimeAction[] items; readonly CCNode target; int index; ActionState current;
            public State(CCFiniteTimeAction[] items, CCNode target) { this.items = items; this.target = target; }
            public override float Step(float dt)
            {
                while (index < items.Length)
                {
                    current ??= items[index].Start(target);
                    float left = current.Step(dt);
                    if (left < 0) return -1;
                    current = null; index++; dt = left;
                }
                return dt;
            }
        }
    }

    public class CCSpawn : CCFiniteTimeAction
    {
        readonly CCFiniteTimeAction[] items;
        public CCSpawn(params CCFiniteTimeAction[] actions) : base(actions.Length == 0 ? 0 : actions.Max(a => a.Duration)) { items = actions.ToArray(); }
        internal override ActionState Start(CCNode target) => new State(items.Select(a => a.Start(target)).ToList(), Duration);
        public override CCFiniteTimeAction Reverse() => new CCSpawn(items.Select(a => a.Reverse()).ToArray());

        sealed class State : ActionState
        {
            readonly List<ActionState> running; readonly float duration; float elapsed;
            public State(List<ActionState> running, float duration) { this.running = running; this.duration = duration; }
            public override float Step(float dt)
            {
                elapsed += dt;
                foreach (var s in running.ToArray()) if (s.Step(dt) >= 0) running.Remove(s);
                return running.Count == 0 ? Math.Max(0, elapsed - duration) : -1;
            }
        }
    }

    public class CCRepeatForever : CCAction
    {
        readonly CCFiniteTimeAction inner;
        public CCRepeatForever(params CCFiniteTimeAction[] actions) { inner = actions.Length == 1 ? actions[0] : new CCSequence(actions); }
        internal override ActionState Start(CCNode target) => new State(inner, target);

        sealed class State : ActionState
        {
            readonly CCFiniteTimeAction inner; readonly CCNode target; ActionState current;
            public State(CCFiniteTimeAction inner, CCNode target) { this.inner = inner; this.target = target; }
            public override float Step(float dt)
            {
                // Restart at most a few times a frame, so that a zero-length action cannot spin.
                for (int i = 0; i < 8; i++)
                {
                    current ??= inner.Start(target);
                    float left = current.Step(dt);
                    if (left < 0) break;
                    current = null; dt = left;
                    if (left == 0) break;
                }
                return -1;
            }
        }
    }

    // Ease wrappers run their inner action on a curved clock: inner time = curve(t) * duration.
    public abstract class CCActionEase : CCFiniteTimeAction
    {
        readonly CCFiniteTimeAction inner;
        protected CCActionEase(CCFiniteTimeAction action) : base(action.Duration) { inner = action; }
        protected abstract float Curve(float t);
        internal override ActionState Start(CCNode target) => new State(inner.Start(target), Duration, Curve);
        // The inner action reversed on the mirrored clock, as cocos reverses EaseSineIn into EaseSineOut.
        public override CCFiniteTimeAction Reverse() => new Reversed(inner.Reverse(), t => 1 - Curve(1 - t));

        sealed class Reversed : CCActionEase
        {
            readonly Func<float, float> curve;
            public Reversed(CCFiniteTimeAction action, Func<float, float> curve) : base(action) { this.curve = curve; }
            protected override float Curve(float t) => curve(t);
        }

        sealed class State : ActionState
        {
            readonly ActionState inner; readonly float duration; readonly Func<float, float> curve; float elapsed, innerTime;
            public State(ActionState inner, float duration, Func<float, float> curve) { this.inner = inner; this.duration = duration; this.curve = curve; }
            public override float Step(float dt)
            {
                elapsed += dt;
                float t = duration > 0 ? CCMathHelper.Clamp(elapsed / duration, 0, 1) : 1, target = curve(t) * duration;
                inner.Step(target - innerTime);
                innerTime = target;
                return elapsed >= duration ? elapsed - duration : -1;
            }
        }
    }

    public class CCEaseIn : CCActionEase
    {
        readonly float rate;
        public CCEaseIn(CCFiniteTimeAction action, float rate) : base(action) { this.rate = rate; }
        protected override float Curve(float t) => (float)Math.Pow(t, rate);
    }

    public class CCEaseOut : CCActionEase
    {
        readonly float rate;
        public CCEaseOut(CCFiniteTimeAction action, float rate) : base(action) { this.rate = rate; }
        protected override float Curve(float t) => (float)Math.Pow(t, 1 / rate);
    }

    public class CCEaseSineIn : CCActionEase
    {
        public CCEaseSineIn(CCFiniteTimeAction action) : base(action) { }
        protected override float Curve(float t) => 1 - (float)Math.Cos(t * Math.PI / 2);
    }

    public class CCEaseSineOut : CCActionEase
    {
        public CCEaseSineOut(CCFiniteTimeAction action) : base(action) { }
        protected override float Curve(float t) => (float)Math.Sin(t * Math.PI / 2);
    }

    public class CCEaseSineInOut : CCActionEase
    {
        public CCEaseSineInOut(CCFiniteTimeAction action) : base(action) { }
        protected override float Curve(float t) => -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
    }

    public class CCEaseExponentialIn : CCActionEase
    {
        public CCEaseExponentialIn(CCFiniteTimeAction action) : base(action) { }
        protected override float Curve(float t) => t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
    }

    public class CCEaseExponentialOut : CCActionEase
    {
        public CCEaseExponentialOut(CCFiniteTimeAction action) : base(action) { }
        protected override float Curve(float t) => t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
    }

    public class CCEaseElasticOut : CCActionEase
    {
        public CCEaseElasticOut(CCFiniteTimeAction action) : base(action) { }
        /// <summary>
        /// The period is fixed at 0.3 here, while CocosSharp also takes the period as a constructor
        /// argument.
        /// </summary>
        protected override float Curve(float t) =>
            t == 0 || t == 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3) + 1);
    }
}
