/*
 * Runs a background thread that hosts a System Link session and swaps custom visualizers with the
 * other gamers in it. Every 100 ms the loop creates the session once a gamer is signed in and
 * sends each newly seen remote gamer the shareable visualizers. It then adds a visualizer for each
 * received packet and pumps the session. A volatile flag set by StopNetworking ends the loop, and
 * the session is created and disposed only on the networking thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Gravity.Editing.Widgets;
using Gravity.Visualization.Visualizers;

namespace Gravity
{
    /// <summary>
    /// Hosts a System Link session on its own thread: sends the shared custom visualizers to each gamer
    /// who joins, and adds the visualizers that the other gamers send.
    /// </summary>
    public static class NetworkManager
    {
        public static Thread ms_oNetworkingThread = null;

        private const int mc_nUpdateDelay = 100; //milliseconds between session updates
        private static volatile bool ms_bStopNetworking = false;

        public static void StartNetworking()
        {
            ms_bStopNetworking = false;
            ms_oNetworkingThread = new Thread(UpdateNetworking);
            ms_oNetworkingThread.IsBackground = true;
            ms_oNetworkingThread.Start();
        }

        public static void StopNetworking()
        {
            if (ms_oNetworkingThread != null)
            {
                ms_bStopNetworking = true;
                // Join blocks until the loop has seen the flag and disposed the session.
                ms_oNetworkingThread.Join();
            }
        }

        private static void UpdateNetworking()
        {
            NetworkSession oSession = null;
            // Remote gamers who already got our visualizers, so each gets them once; a gamer seen
            // while nothing is shared is not recorded and is sent to later.
            List<NetworkGamer> oGamersSentTo = new List<NetworkGamer>();
            PacketWriter oPacketWriter = new PacketWriter();
            PacketReader oPacketReader = new PacketReader();

            while (!ms_bStopNetworking)
            {
                VisualizerScreen oVisualizerScreen = GravityCore.Instance.mVisualizerScreen;

                //a session can only be hosted by a signed in gamer
                if (oSession == null && Gamer.SignedInGamers.Count > 0)
                {
                    // At most one local gamer (the host) and eight gamers in all.
                    oSession = NetworkSession.Create(NetworkSessionType.SystemLink, 1, 8);
                }

                if (oSession != null && oVisualizerScreen != null)
                {
                    // Only one local gamer is allowed, so index 0 is the host.
                    LocalNetworkGamer oHost = oSession.LocalGamers[0];

                    //share our visualizers with the gamers who joined
                    foreach (NetworkGamer oGamer in oSession.AllGamers)
                    {
                        if (!oGamer.IsLocal && !oGamersSentTo.Contains(oGamer) && oVisualizerScreen.NumShared > 0)
                        {
                            // Iterates over an array copy rather than the live list.
                            foreach (CustomVis oVis in oVisualizerScreen.CustomVisualizers.ToArray())
                            {
                                // Only shared, non-content visualizers that have widgets and are
                                // not being edited are sent, one packet each.
                                if (!oVis.IsContentVisualizer && oVis.Shared && oVis.ObjectWidgets.m_oWidgets.Count > 0 && !oVis.Editing)
                                {
                                    oVis.WriteToPacket(oPacketWriter);
                                    oHost.SendData(oPacketWriter, SendDataOptions.ReliableInOrder, oGamer);
                                }
                            }
                            oGamersSentTo.Add(oGamer);
                        }
                    }

                    //add the visualizers they shared with us
                    while (oHost.IsDataAvailable)
                    {
                        NetworkGamer oSender;
                        oHost.ReceiveData(oPacketReader, out oSender);
                        // Each packet is read as one visualizer; data from a local gamer is
                        // skipped.
                        if (oSender != null && !oSender.IsLocal)
                        {
                            CustomVis oVis = new CustomVis(oPacketReader);
                            if (!oVis.InvalidVisualizer)
                            {
                                // Controller slots are set up for every widget before the
                                // visualizer joins the screen.
                                foreach (IWidget oWidget in oVis.ObjectWidgets.m_oWidgets)
                                {
                                    oVis.UpdateControllerSlots(oWidget);
                                }
                                oVisualizerScreen.AddVisualizer(oVis, true);
                            }
                        }
                    }

                    // NetworkSession.Update has to run regularly for the session to send and
                    // receive.
                    oSession.Update();
                }

                Thread.Sleep(mc_nUpdateDelay);
            }

            if (oSession != null)
            {
                oSession.Dispose();
            }
        }
    }
}
