/*
 * Maps float keys to values of type T and samples between them. It either blends neighbouring
 * values through the subclass's LerpValues or holds the value of the key at or below the target.
 * Keys and values live in two parallel lists that AddEntry keeps sorted by key with no duplicates.
 * Every lookup scans the lists in order and clamps targets outside the key range to the first or
 * last entry.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using LorlaRix.Sensor;
using System.Xml.Serialization;

namespace LorlaRix.Utility_Classes
{
    /// <summary>
    /// Subclasses only supply LerpValues; all storage and lookup live here.
    /// </summary>
    public abstract class ValueCurve<T>
    {
        #region <| Vars |>

        /// <summary>
        /// Ascending keys; index i pairs with m_oValues[i].
        /// </summary>
        private List<float> m_oKeys = new List<float>();
        private List<T> m_oValues = new List<T>();
        private CurveBehavior m_eCurveBehavior;

        #endregion

        #region <| Properties |>

        public CurveBehavior CurveBehavior
        {
            get { return m_eCurveBehavior; }
            set { m_eCurveBehavior = value; }
        }

        /// <summary>
        /// Assigning Keys or Values replaces a list wholesale and bypasses AddEntry, so lookups
        /// then depend on the caller keeping the keys sorted and both lists the same length.
        /// </summary>
        public List<float> Keys
        {
            get { return m_oKeys; }
            set { m_oKeys = value; }
        }

        public List<T> Values
        {
            get { return m_oValues; }
            set { m_oValues = value; }
        }

        #endregion
        //____________________________________________________________
        #region <| Code |>

        public void AddEntry(float key, T value)
        {
            // Insertion keeps keys ascending, and an equal key overwrites its value instead of
            // adding a duplicate. Example: adding key 2 to keys [0, 1, 3] inserts it at index 2,
            // giving [0, 1, 2, 3]; adding key 1 again only replaces its value.
            for (int i = 0; i < m_oKeys.Count; i++)
            {
                if (key < m_oKeys[i])
                {
                    m_oKeys.Insert(i, key);
                    m_oValues.Insert(i, value);
                    return;
                }
                else if (key == m_oKeys[i])
                {
                    m_oValues[i] = value;
                    return;
                }
            }

            m_oKeys.Add(key);
            m_oValues.Add(value);
        }

        public void RemoveEntry(float key)
        {
            // Matches by exact float equality and removes only the first match; an absent key does
            // nothing.
            if (m_oKeys.Contains(key))
            {
                int index = m_oKeys.IndexOf(key);
                m_oKeys.RemoveAt(index);
                m_oValues.RemoveAt(index);
            }
        }

        /// <summary>
        /// Blends two neighbouring values; GetValue passes fLerp from 0 to 1 across the segment.
        /// </summary>
        public abstract T LerpValues(T value1, T value2, float fLerp);

        /// <summary>
        /// Returns the nearest key's index under Lerp, or the key at or below the target under
        /// Step. Targets below the first key give 0 and targets above the last give the last index.
        /// Example with keys [0, 10]: Lerp target 4 gives fraction 0.4 and index 0, and target 6
        /// gives index 1; Step target 6 gives 0.
        /// </summary>
        public int GetClosestIndex(float fTarget)
        {
            switch (m_eCurveBehavior)
            {
                case CurveBehavior.Lerp:

                    for (int i = 0; i < m_oKeys.Count; i++)
                    {
                        // The last-index test comes before the segment test, so the final segment
                        // is checked at i = Count - 2 and a target past the last key lands on the
                        // last index.
                        if (i == 0 && fTarget <= m_oKeys[i])
                        {
                            return i;
                        }
                        else if (i == m_oKeys.Count - 1)
                        {
                            return i;
                        }
                        else if (fTarget >= m_oKeys[i] && fTarget <= m_oKeys[i + 1])
                        {
                            float fLerp = (fTarget - m_oKeys[i]) / (m_oKeys[i + 1] - m_oKeys[i]);

                            // A target exactly halfway goes to the lower key.
                            if (fLerp <= 0.5f)
                            {
                                return i;
                            }
                            else
                            {
                                return i + 1;
                            }
                        }
                    }

                    break;

                case CurveBehavior.Step:

                    for (int i = 0; i < m_oKeys.Count; i++)
                    {
                        if (i == 0 && fTarget <= m_oKeys[i])
                        {
                            return i;
                        }
                        else if (i == m_oKeys.Count - 1)
                        {
                            return i;
                        }
                        else if (fTarget >= m_oKeys[i] && fTarget < m_oKeys[i + 1])
                        {
                            return i;
                        }
                    }

                    break;
            }

            // Fallback when no case returned, such as an empty key list.
            return 0;
        }

        /// <summary>
        /// Lerp example with FloatCurve keys [0, 10] and values [0, 100]: target 2.5 gives fraction
        /// 0.25 and value 25. Step on the same curve returns 0 for any target below 10 and 100 from
        /// 10 upward.
        /// </summary>
        public T GetValue(float fTarget)
        {
            switch (m_eCurveBehavior)
            {
                case CurveBehavior.Lerp:

                    for (int i = 0; i < m_oKeys.Count; i++)
                    {
                        if (i == 0 && fTarget <= m_oKeys[i])
                        {
                            return m_oValues[i];
                        }
                        else if (i == m_oKeys.Count - 1)
                        {
                            return m_oValues[i];
                        }
                        else if (fTarget >= m_oKeys[i] && fTarget <= m_oKeys[i + 1])
                        {
                            float fLerp = (fTarget - m_oKeys[i]) / (m_oKeys[i + 1] - m_oKeys[i]);

                            return LerpValues(m_oValues[i], m_oValues[i + 1], fLerp);
                        }
                    }

                    break;

                case CurveBehavior.Step:

                    for (int i = 0; i < m_oKeys.Count; i++)
                    {
                        if (i == 0 && fTarget <= m_oKeys[i])
                        {
                            return m_oValues[i];
                        }
                        else if (i == m_oKeys.Count - 1)
                        {
                            return m_oValues[i];
                        }
                        else if (fTarget >= m_oKeys[i] && fTarget < m_oKeys[i + 1])
                        {
                            return m_oValues[i];
                        }
                    }

                    break;
            }

            // Reached when no case returned, such as an empty curve; with no values, indexing
            // Values[0] throws ArgumentOutOfRangeException.
            return m_oValues[0];
        }

        public void ClearAllEntries()
        {
            // Both lists are cleared together, so they stay paired.
            m_oKeys.Clear();
            m_oValues.Clear();
        }

        #endregion
    }
}
