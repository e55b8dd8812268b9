/*
 * Splits one VisualizationData object across nine VisualizationGroup objects. Each group is built
 * over a consecutive index range from 0 to 220 with the same 0.1f argument, and Update advances
 * them in list order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using LorlaRix;

namespace Gravity.Editing
{
    public class ControllerDataSet
    {

        #region Member Variables
        public VisualizationData m_oVisData;
        public List<VisualizationGroup> m_FrequencyDataGroups;
        #endregion



        #region Constructs and Destructors
        public ControllerDataSet(VisualizationData initData)
        {
            m_oVisData = initData;

            m_FrequencyDataGroups = new List<VisualizationGroup>();
            VisualizationGroup oGroup1, oGroup2, oGroup3, oGroup4, oGroup5, oGroup6, oGroup7, oGroup8, oGroup9;
            // The ranges do not overlap. The first three are about 15 wide and the later ones 25
            // to 30, and indices above 220 belong to no group.
            oGroup1 = new VisualizationGroup(initData, 0, 15, 0.1f);
            oGroup2 = new VisualizationGroup(initData, 16, 30, 0.1f);
            oGroup3 = new VisualizationGroup(initData, 31, 45, 0.1f);
            oGroup4 = new VisualizationGroup(initData, 46, 75, 0.1f);
            oGroup5 = new VisualizationGroup(initData, 76, 100, 0.1f);
            oGroup6 = new VisualizationGroup(initData, 101, 130, 0.1f);
            oGroup7 = new VisualizationGroup(initData, 131, 160, 0.1f);
            oGroup8 = new VisualizationGroup(initData, 161, 190, 0.1f);
            oGroup9 = new VisualizationGroup(initData, 191, 220, 0.1f);
            m_FrequencyDataGroups.Add(oGroup1);
            m_FrequencyDataGroups.Add(oGroup2);
            m_FrequencyDataGroups.Add(oGroup3);
            m_FrequencyDataGroups.Add(oGroup4);
            m_FrequencyDataGroups.Add(oGroup5);
            m_FrequencyDataGroups.Add(oGroup6);
            m_FrequencyDataGroups.Add(oGroup7);
            m_FrequencyDataGroups.Add(oGroup8);
            m_FrequencyDataGroups.Add(oGroup9);
        }

        public void Update(GameTime gameTime)
        {
            // Forwards the frame time to every group in the order they were added.
            for (int i = 0; i < m_FrequencyDataGroups.Count; i++)
                m_FrequencyDataGroups[i].Update(gameTime);
        }

        #endregion
}
}
