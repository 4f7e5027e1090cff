#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace PlatformerStarter
{
	/// <summary>
	/// This is a game component that implements IUpdateable.
	/// </summary>
	public class Framerate : Microsoft.Xna.Framework.DrawableGameComponent
	{
		public Framerate(Game game)
			: base(game)
		{
			// This ratio is 1000 divided by the window length in milliseconds. It is recomputed
			// whenever UpdateFrequency changes, and a value of zero makes it infinity.
			_updateFrequencyRatio = 1000.0f / _updateFrequency;
		}


		/// <summary>
		/// Allows the game component to perform any initialization it needs to before starting
		/// to run.  This is where it can query for any required services and load content.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

		}

		/// <summary>
		/// Allows the game component to update itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			if (Enabled == false)
				return;

			var elapsedAppTime = (float) _realTime.Elapsed.TotalMilliseconds;
			_realTime.Restart();

			_elapsedRealTime += elapsedAppTime;
			// Once more than one window of real time has built up, the frame rate is computed from
			// the frame time of the last frame only. For example, with a window of 1000 and a 16
			// ms frame, 1000 / 16 × 1 = 62.5.
			if(_elapsedRealTime > _updateFrequency)
			{
				_fps = _updateFrequency / elapsedAppTime * _updateFrequencyRatio;
				// Subtracting the window, rather than resetting the total, carries the leftover
				// time into the next window.
				_elapsedRealTime -= _updateFrequency;
			}
		}

		public override void Draw (GameTime gameTime)
		{
			base.Draw(gameTime);
		}

		protected override void OnEnabledChanged(object sender, EventArgs args)
		{
			base.OnEnabledChanged(sender, args);
		}
		
		protected override void OnVisibleChanged(object sender, EventArgs args)
		{
			base.OnVisibleChanged(sender, args);
		}

		#region FrameRate

		private double _fps;
		private float _elapsedRealTime;
		private System.Diagnostics.Stopwatch _realTime = System.Diagnostics.Stopwatch.StartNew();


		public double CurrentFramerate
		{
			get { return _fps; }
		}

		public UInt16 UpdateFrequency
		{
			get
			{
				return _updateFrequency;
			}
			set
			{
				_updateFrequency = value;
				_updateFrequencyRatio = 1000.0f / _updateFrequency;
			}
		}
		/// <summary>
		/// The length of the measuring window in milliseconds of real time.
		/// </summary>
		private UInt16 _updateFrequency = 1000;
		private float _updateFrequencyRatio;
		#endregion // FrameRate
	}
}
