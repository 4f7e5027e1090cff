/*
 * Samples frame rate and managed memory on every tick and shows them as on-screen text while dev
 * mode is on, with optional safe-area rendering. The constructor builds a Framerate game
 * component, a transparent window and three text items. _OnRegister adds the tick callback, lines
 * the texts up near the right edge and hands the instance to DevConsole. ProcessTick then averages
 * samples in blocks of 60 and refreshes the texts and colours, or blanks everything when dev mode
 * is off. _OnUnregister removes the Framerate component and marks the window for deletion.
 */
namespace PlatformerStarter
{
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;

    [TorqueXmlSchemaType]
    public class DevModeComponent : TorqueComponent, ITickObject
    {
        static DevModeComponent _instance;
        /// <summary>
        /// Creates an instance on first access when none exists. Because the constructor also
        /// stores itself in _instance, the getter returns the most recently constructed component.
        /// </summary>
        public static DevModeComponent Instance { get { if (_instance == null) _instance = new DevModeComponent(); return _instance; } }

        protected GameTime _gameTime = new GameTime();


        // Framerate
        private Framerate framerate;

        
        // GUI
        protected GUIControl _devWindow;
		public GUIControl GUI { get { return _devWindow; } }
		protected GUIControl _owner;               // The GUI that we own
		protected Vector2           _devWindowPosition; // Normally calculated, so it's protected
		protected Vector2           _devWindowSize;     // Normally calculated, so it's protected

		// Settings
		public long UsedMemory { get { long b = GC.GetTotalMemory(false); b /= 1024; return b; } } // Approximation
		protected bool _isDevMode;
		[TorqueXmlSchemaType(DefaultValue = "false")]
		public bool IsDevMode { get { return _isDevMode; } set { _isDevMode = value; } }
		[TorqueXmlSchemaType(DefaultValue = "700 0")]
		public Vector2 WindowPosition { get { return _devWindowPosition; } set { _devWindowPosition = value; } }
		[TorqueXmlSchemaType(DefaultValue = "700 600")]
		public Vector2 WindowSize { get { return _devWindowSize; } set { _devWindowSize = value; } }
		protected bool _showSafeAreas;
		[TorqueXmlSchemaType(DefaultValue = "false")]
		public bool ShowFPS { get { return _showFPS; } set { _showFPS = value; } }
		protected bool _showFPS;
		[TorqueXmlSchemaType(DefaultValue = "false")]
		public bool ShowMemory { get { return _showMemory; } set { _showMemory = value; } }
		protected bool _showMemory;
		[TorqueXmlSchemaType(DefaultValue = "false")]
		public bool ShowSafeAreas { get { return _showSafeAreas; } set { _showSafeAreas = value; } }

		// TextContainers
		protected bool _isRunningSafeAreas;
		protected GUIText _showFPSText;
		protected GUIText _showMemText;
		protected GUIText _showAvgMemText;
		protected GUIText _thisOSText;
		protected GUIText _thisOSText2;
		protected GUITextStyle _memOutput;
		protected GUITextStyle _fpsOutput;

		// FPS counting
		protected double _lastFrameRate;
		protected double _averageFrameRate;
		protected double _previousAverageFrameRate;
		protected double _sumFrameRates;
		protected int _frameCounter;

        // Memory stuff
		protected double _averageMemory;
		protected double _previousAverageMemory;
		protected double _sumMemory;
		protected int _memCounter;
		protected long _minUsedMem;
		protected long _maxUsedMem;

        public DevModeComponent()
        {
            _instance = this;
            // Add a framerate component
			framerate = new Framerate(Game.Instance);
            framerate.UpdateFrequency = 100;
            // The Framerate component joins the game's components at construction, before this
            // component is registered, and _OnUnregister removes it again.
            Game.Instance.Components.Add(framerate);

// GUI
			GUIStyle s = new GUIStyle();
			s.IsOpaque = false;

			// Create the background
			_devWindow = new GUIControl();
			_devWindow.Style = s;
            _devWindow.Name = "DevWindow";
			_devWindow.Position = new Vector2(0, 0);
			_devWindow.Size = new Vector2(_devWindowSize.X, _devWindowSize.Y);

			// Text containers
			GUITextStyle fpsTextStyle = new GUITextStyle();
			fpsTextStyle.FontType = "arial12";
            fpsTextStyle.TextColor[CustomColor.ColorBase] = Color.White;
			fpsTextStyle.SizeToText = true;
			fpsTextStyle.Alignment = TextAlignment.JustifyLeft;

			// FPS Counter
			_showFPSText = new GUIText();
			_showFPSText.Name = "FPS";
            _showFPSText.Style = fpsTextStyle;
            _showFPSText.Position = new Vector2(0, 0);
            _showFPSText.Text = "";
            _showFPSText.Visible = true;
			_showFPSText.Folder = _devWindow;

			// Framerate Calculator
			_lastFrameRate = framerate.CurrentFramerate;
			// With the previous average starting at 0, the first 60-tick average can never be
			// lower, so the first FPS block is always shown in yellow.
			_previousAverageFrameRate = 0;
			_frameCounter = 0;

			// The memory texts get a style of their own, so their colour is kept apart from the FPS colour.
			_memOutput = new GUITextStyle();
			_memOutput.FontType = "arial12";
			_memOutput.TextColor[CustomColor.ColorBase] = Color.White;
			_memOutput.SizeToText = true;
			_memOutput.Alignment = TextAlignment.JustifyLeft;

			// Memory Counter
			_showMemText = new GUIText();
			_showMemText.Name = "Memory:";
            // Both memory texts share this one style object, so the colour set through
            // _showAvgMemText.Style at the end of each memory block also recolours _showMemText.
            _showMemText.Style = _memOutput;
            _showMemText.Position = new Vector2(0, 0);
            _showMemText.Text = "";
            _showMemText.Visible = true;
			_showMemText.Folder = _devWindow;

			// Memory Calculator
			_showAvgMemText = new GUIText();
			_showAvgMemText.Name = "Memory:";
            _showAvgMemText.Style = _memOutput;
            _showAvgMemText.Position = new Vector2(0, 0);
            _showAvgMemText.Text = "";
            _showAvgMemText.Visible = true;
			_showAvgMemText.Folder = _devWindow;

			// Set the initial values
			_averageMemory = _previousAverageMemory = 0;
			_memCounter = 0;
			// Min and max both start at the reading taken at construction. Min only moves down and
			// max only moves up, so the shown range always includes that first value.
			_minUsedMem = _maxUsedMem = UsedMemory;

        }

        public void InterpolateTick(float k)
        {}

        public void FunctionName(float _VarName1)
        {}

        public void ProcessTick(Move move, float elapsed)
        {
			// Checked on every tick: whenever dev mode is on and the window has no parent folder,
			// it is attached to the canvas.
			if (IsDevMode && GUI.Folder == null)
			    GUI.Folder = GUICanvas.Instance; // Throw this back where we found it.
	
			if (IsDevMode)
			{
				if (ShowFPS)
				{
					// FPS stuff
					_sumFrameRates += framerate.CurrentFramerate;
					// Samples are summed over 60 ticks. For example, 60 ticks at 55 FPS give
					// 3300 / 60 = 55 avg. Partial sums survive toggling ShowFPS.
					_frameCounter += 1;
					if (_frameCounter == 60)
					{
						_averageFrameRate = _sumFrameRates / 60;
						_sumFrameRates = 0;
						_frameCounter = 0;

						// Set color based on whether average framerate is better than or worse than before
                        if (_averageFrameRate >= _previousAverageFrameRate)
                            (_showFPSText.Style as GUITextStyle).TextColor[CustomColor.ColorBase] = Color.Yellow;
                        if (_averageFrameRate < _previousAverageFrameRate)
                            (_showFPSText.Style as GUITextStyle).TextColor[CustomColor.ColorBase] = Color.Red;
						// The text pairs the current reading with the block average, for example
						// "FPS: 58 (55 avg)".
						_previousAverageFrameRate = _averageFrameRate;

						// Update the text on the screen
						_showFPSText.Text = "FPS: " + framerate.CurrentFramerate.ToString("F0")
							+ " (" + _averageFrameRate.ToString("F0") + " avg)";
					}
				}
			
				// UsedMemory divides GC.GetTotalMemory(false) by 1024 using integer division, so
				// it reports whole kilobytes; for example, 5,243,000 bytes gives 5120. As with
				// FPS, samples add up over 60 ticks, and a partial sum is kept while ShowMemory is
				// off.
				if (ShowMemory)
				{
					// Memory stuff
					_sumMemory += UsedMemory;
					_memCounter += 1;
					// The colours are the reverse of the FPS case: an average at or above the
					// previous one turns red, and a lower one turns yellow. With the previous
					// average starting at 0, the first block is always red.
					if (_memCounter == 60)
					{
						_averageMemory = _sumMemory / 60;
						_sumMemory = 0;
						_memCounter = 0;

						// Set color based on whether average memory is better than or worse than before
                        if (_averageMemory >= _previousAverageMemory)
                            (_showAvgMemText.Style as GUITextStyle).TextColor[CustomColor.ColorBase] = Color.Red;
                        if (_averageMemory < _previousAverageMemory)
                            (_showAvgMemText.Style as GUITextStyle).TextColor[CustomColor.ColorBase] = Color.Yellow;

						// Set new min/max if current is outside of it
						if (UsedMemory < _minUsedMem)
							_minUsedMem = UsedMemory;
						// Each UsedMemory read takes a fresh GC sample, so the min and max checks
						// and the displayed value may come from slightly different readings.
						if (UsedMemory >= _maxUsedMem)
							_maxUsedMem = UsedMemory;

						// Update Text on the screen
						_showMemText.Text = "UsedMem: " + UsedMemory.ToString("F0") + "kb ("
							+ _minUsedMem.ToString("F0") + "kb, "
							+ _maxUsedMem.ToString("F0") + "kb)";
						// The value in parentheses is the previous block's average, read before
						// _previousAverageMemory is overwritten below, for example "Avg UsedMem:
						// 5120kb (5098kb)".
						_showAvgMemText.Text = "Avg UsedMem: " + _averageMemory.ToString("F0") + "kb ("
							+ _previousAverageMemory.ToString("F0") + "kb)";
						_previousAverageMemory = _averageMemory;
					}
				}

				if (ShowSafeAreas)
				{
					// The flag makes the canvas setting happen only once. It is cleared only when
					// dev mode turns off, so clearing ShowSafeAreas alone leaves safe-area
					// rendering on.
					if (!_isRunningSafeAreas)
					{
						_isRunningSafeAreas = true;
						GUICanvas.Instance.SafeAreaRendering = GarageGames.Torque.GUI.GUICanvas.SafeAreas.Both;
					}
                }
			}
		
			// This runs on every tick while dev mode is off, so the texts and safe-area mode are
			// reset again and again. The cleared flag lets safe-area rendering start again when
			// dev mode returns.
			if (!IsDevMode) // Clear everything out
			{
			    _showFPSText.Text = "";
			    _showMemText.Text = "";
			    _showAvgMemText.Text = "";
				GUICanvas.Instance.SafeAreaRendering = GarageGames.Torque.GUI.GUICanvas.SafeAreas.Unknown;
				_isRunningSafeAreas = false;
			}

        }

        protected override bool _OnRegister(TorqueObject owner)
        {    
            if(!base._OnRegister(owner)) return false;
            // Without this callback ProcessTick never runs, so nothing is sampled or shown.
            ProcessList.Instance.AddTickCallback(Owner, this);

            // Position the text on the screen
            _showFPSText.Position = new Vector2(Game.Instance.thisPlatform.Screen.Right - _devWindowSize.X - 10, Game.Instance.thisPlatform.Screen.Top + 100);
			// The texts sit in a column _devWindowSize.X + 10 units left of the screen's right
			// edge, 15 apart starting 100 below the top. For example, a right edge of 1280 and the
			// default width of 700 give x = 570 and y = 100, 115 and 130.
			_showMemText.Position = new Vector2(Game.Instance.thisPlatform.Screen.Right - _devWindowSize.X - 10, Game.Instance.thisPlatform.Screen.Top + 115);
			_showAvgMemText.Position = new Vector2(Game.Instance.thisPlatform.Screen.Right - _devWindowSize.X - 10, Game.Instance.thisPlatform.Screen.Top + 130);
			
			// Hands this instance to DevConsole through its static member.
			DevConsole.DevModeComponentObject = this;
            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
			// The Framerate component added at construction goes with this component.
			Game.Instance.Components.Remove(framerate);
			
			if (_devWindow.IsRegistered)
            {
                // We forgot to remove this, but can't call remove directly from
                // OnUnregister
                _devWindow.MarkForDelete = true;
            }
        }
    }
}
