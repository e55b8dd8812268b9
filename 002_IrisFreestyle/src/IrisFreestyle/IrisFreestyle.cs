using Iris.Editing.Widgets;
using Iris.Visualization;
using Microsoft.Xna.Framework;

namespace IrisFreestyle
{
    public class IrisFreestyle : Iris.IrisCore
    {
        private bool bStarted = false;
        private float m_fCreateHostTimer = 5; //the # of seconds to wait
        private float fTimer = 5; //the # of seconds to wait

        public IrisFreestyle()
        : base(Iris.IrisVersion.Stage)
        {
            Iris.Editing.Widgets.WidgetDictionary.Initialize();
            Iris.Visualization.Visualizers.CustomVis.InitializeControllers();
        }

        protected override void Update(GameTime gameTime)
        {
            if (gameTime.TotalRealTime.TotalSeconds > 8 && Iris.NetworkManager.ms_oNetworkingThread == null)
            {
                Iris.NetworkManager.StartNetworking();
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

            Iris.NetworkManager.StopNetworking();

            Iris.Editing.Widgets.WidgetDictionary.Cleanup();
        }
    }
}
