/*
 * Runs the application as a Stage-version GravityCore: it fills the widget dictionary and custom
 * visualizer controllers on construction, starts networking once game time passes eight seconds
 * and no networking thread is set, and on dispose stops networking and cleans up widgets after the
 * base dispose.
 */
using Microsoft.Xna.Framework;

namespace IrisFreestyle
{
    public class IrisFreestyle : Gravity.GravityCore
    {
        private bool bStarted = false;
        private float m_fCreateHostTimer = 5; //the # of seconds to wait
        private float fTimer = 5; //the # of seconds to wait

        public IrisFreestyle()
        : base(Gravity.IrisVersion.Stage)
        {
            Gravity.Editing.Widgets.WidgetDictionary.Initialize();
            Gravity.Visualization.Visualizers.CustomVis.InitializeControllers();
        }

        protected override void Update(GameTime gameTime)
        {
            // Checked on every update; the null thread test means StartNetworking is called only
            // while no networking thread is set.
            if (gameTime.TotalGameTime.TotalSeconds > 8 && Gravity.NetworkManager.ms_oNetworkingThread == null)
            {
                Gravity.NetworkManager.StartNetworking();
            }

            base.Update(gameTime);

        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            Gravity.NetworkManager.StopNetworking();

            Gravity.Editing.Widgets.WidgetDictionary.Cleanup();
        }
    }
}
