// Stand-in for CocosSharp: textures and caches (no pixels), sprites, draw nodes, progress timers and particle systems.
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public class CCTexture2D
    {
        // The project ships no image files: every image is a blank placeholder of this size.
        internal static readonly CCSize PlaceholderSize = new CCSize(100, 100);

        public CCTexture2D() : this(null, PlaceholderSize) { }
        public CCTexture2D(string file) : this(file, PlaceholderSize) { }
        public CCTexture2D(int pixelsWide, int pixelsHigh) : this(null, new CCSize(pixelsWide, pixelsHigh)) { }
        // A texture with rendered text: named after its text.
        public CCTexture2D(string text, CCSize dimensions, CCTextAlignment hAlignment, CCVerticalTextAlignment vAlignment, string fontName, float fontSize)
            : this(text, dimensions) { }
        CCTexture2D(string name, CCSize size) { Name = name; ContentSizeInPixels = size; }

        public string Name { get; }
        public CCSize ContentSizeInPixels { get; }
    }

    public class CCTextureCache
    {
        public static CCTextureCache SharedTextureCache { get; } = new CCTextureCache();
        readonly Dictionary<string, CCTexture2D> textures = new Dictionary<string, CCTexture2D>();

        public CCTexture2D AddImage(string fileimage)
        {
            lock (textures)
            {
                if (!textures.TryGetValue(fileimage, out var t)) textures[fileimage] = t = new CCTexture2D(fileimage);
                return t;
            }
        }
    }

    public class CCSpriteFrameCache
    {
        public static CCSpriteFrameCache SharedSpriteFrameCache { get; } = new CCSpriteFrameCache();
        readonly HashSet<string> sheets = new HashSet<string>();

        /// <summary>
        /// Records only the plist name and ignores textureFileName, so no frames can be looked up
        /// afterwards, whereas CocosSharp parses the plist and registers each sprite frame it
        /// lists.
        /// </summary>
        public void AddSpriteFrames(string plistFileName, string textureFileName) { lock (sheets) sheets.Add(plistFileName); }
        public void RemoveSpriteFrames(string plistFileName) { lock (sheets) sheets.Remove(plistFileName); }
    }

    public class CCSprite : CCNode
    {
        CCTexture2D texture;

        public CCSprite() { AnchorPoint = CCPoint.AnchorMiddle; }
        public CCSprite(string fileName) : this(fileName, null) { }
        public CCSprite(string fileName, CCRect? texRectInPixels) : this(CCTextureCache.SharedTextureCache.AddImage(fileName), texRectInPixels) { }
        /// <summary>
        /// The rotated flag is ignored, and the texture rect only sets ContentSize, whereas
        /// CocosSharp also uses both to choose which part of the texture the sprite shows.
        /// </summary>
        public CCSprite(CCTexture2D texture, CCRect? texRectInPixels = null, bool rotated = false) : this()
        {
            Texture = texture;
            if (texRectInPixels.HasValue) ContentSize = texRectInPixels.Value.Size;
        }

        // The image this sprite shows (the texture's name).
        public string ImageName => texture?.Name;

        public CCTexture2D Texture
        {
            get => texture;
            set { texture = value; if (value != null) ContentSize = value.ContentSizeInPixels; }
        }

        // Colour changes need no redraw here.
        public void UpdateColor() { }

        public bool FlipX { get; set; }
        public CCBlendFunc BlendFunc { get; set; } = CCBlendFunc.AlphaBlend;
    }

    // Draws nothing: there is no rendering here.
    public class CCDrawNode : CCNode
    {
        public void Clear() { }

        public void DrawRect(CCRect rect) { }
        public void DrawRect(CCRect rect, CCColor4B fillColor) { }

        public void DrawLine(CCPoint from, CCPoint to, CCColor4B color, CCLineCap lineCap = CCLineCap.Butt) { }
        public void DrawLine(CCPoint from, CCPoint to, float lineWidth, CCColor4B color, CCLineCap lineCap = CCLineCap.Butt) { }
    }

    public class CCProgressTimer : CCNode
    {
        public CCProgressTimer(string fileName) : this(new CCSprite(fileName)) { }
        public CCProgressTimer(CCSprite sprite)
        {
            Sprite = sprite;
            AnchorPoint = CCPoint.AnchorMiddle;
            ContentSize = sprite.ContentSize;
            Midpoint = CCPoint.AnchorMiddle;
            BarChangeRate = new CCPoint(1, 1);
        }

        public CCSprite Sprite { get; }
        public CCProgressTimerType Type { get; set; }
        public float Percentage { get; set; }
        public CCPoint Midpoint { get; set; }
        public CCPoint BarChangeRate { get; set; }
    }

    public class CCParticleSystem : CCNode
    {
        public CCParticleSystem(CCEmitterMode emitterMode) { EmitterMode = emitterMode; AnchorPoint = CCPoint.AnchorMiddle; }

        public CCEmitterMode EmitterMode { get; }
        public int TotalParticles { get; set; }
        public float Duration { get; set; }
        public float Life { get; set; }
        public CCColor4F StartColor { get; set; }
        public CCColor4F EndColorVar { get; set; }
        public bool AutoRemoveOnFinish { get; set; }

        // Emits for Duration, and its last particles live for Life more: then it can remove itself.
        protected override void AddedToScene()
        {
            base.AddedToScene();
            if (AutoRemoveOnFinish && Duration >= 0) ScheduleOnce(_ => RemoveFromParent(), Duration + Life);
        }
    }

    public class CCParticleExplosion : CCParticleSystem
    {
        public CCParticleExplosion(CCPoint position, CCEmitterMode emitterMode = CCEmitterMode.Gravity) : base(emitterMode)
        {
            Position = position;
            TotalParticles = 700;
            Duration = 0.1f;
            Life = 5;
        }
    }
}
