// Stand-in for the Torque X engine's GUI (GarageGames.Torque.GUI) and materials
// (GarageGames.Torque.Materials): controls, styles and materials hold their properties and draw
// nothing; DrawUtil.RectFill fills a rectangle through MonoGame's SpriteBatch.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;

namespace GarageGames.Torque.GUI
{
    /// <summary>A GUI control: name, style, position, size and visibility.</summary>
    public class GUIControl : TorqueObject
    {
        public GUIControl()
        {
            Visible = true;
        }

        public GUIStyle Style { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 Size { get; set; }
        public bool Visible { get; set; }
    }

    /// <summary>A control that shows a line of text.</summary>
    public class GUIText : GUIControl
    {
        public string Text { get; set; }
    }

    /// <summary>The control that shows the scene.</summary>
    public class GUISceneview : GUIControl
    {
    }

    public class GUIStyle
    {
        public bool IsOpaque { get; set; }
        public bool HasBorder { get; set; }
    }

    /// <summary>Indexes of a style's colors.</summary>
    public static class CustomColor
    {
        public const int ColorBase = 0;
        public const int MinUser = 4;
    }

    public enum TextAlignment { JustifyLeft, JustifyCenter, JustifyRight }

    public class GUITextStyle : GUIStyle
    {
        private Color[] _textColor = new Color[] { Color.White, Color.White, Color.White, Color.White, Color.White };

        public string FontType { get; set; }
        public Color[] TextColor { get { return _textColor; } }
        public TextAlignment Alignment { get; set; }
        public bool SizeToText { get; set; }
    }

    public class GUIBitmapStyle : GUIStyle
    {
    }

    /// <summary>The window's GUI root: the content control and the safe-area overlay setting.</summary>
    public class GUICanvas : GUIControl
    {
        public enum SafeAreas { Unknown, Action, Title, Both }

        private static GUICanvas _instance = new GUICanvas();

        public static GUICanvas Instance { get { return _instance; } }

        public GUIControl ContentControl { get; private set; }

        public SafeAreas SafeAreaRendering { get; set; }

        public void SetContentControl(GUIControl control)
        {
            ContentControl = control;
        }

        public void OnPreRender()
        {
        }
    }

    public enum BitmapFlip { None, FlipHorizontal, FlipVertical }

    /// <summary>Screen drawing helpers.</summary>
    public static class DrawUtil
    {
        private static SpriteBatch _batch;
        private static Texture2D _white;

        /// <summary>Fills the rectangle from position with the given size in the color.</summary>
        public static void RectFill(Vector2 position, Vector2 size, Color color)
        {
            GraphicsDevice device = GarageGames.Torque.GameUtil.TorqueGame.Instance.GraphicsDevice;
            if (_batch == null)
            {
                _batch = new SpriteBatch(device);
                _white = new Texture2D(device, 1, 1);
                _white.SetData(new Color[] { Color.White });
            }
            _batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            _batch.Draw(_white, new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y), color);
            _batch.End();
        }

        /// <summary>Draws a material's bitmap; the stand-in has no bitmaps, so nothing is drawn.</summary>
        public static void Bitmap(RenderMaterial material, Vector2 position, BitmapFlip flip)
        {
        }
    }
}

namespace GarageGames.Torque.Materials
{
    /// <summary>A material, found by its name.</summary>
    public class RenderMaterial
    {
        public string Name { get; set; }
    }
}
