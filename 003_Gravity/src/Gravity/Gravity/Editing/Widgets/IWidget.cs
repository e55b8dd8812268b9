using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using Gravity.Visualization.Visualizers;
using System.IO;
using System.Collections;
using System.Reflection;
using LorlaRix;
using LorlaRix.Sensor;


namespace Gravity.Editing.Widgets
{
    /// <summary>
    /// Abstract base class for a widget. Widgets are objects that affect the simulation of the cloth, 
    /// in real time. Widgets let the user point gravity in a direction, or have a moving attractor, for example.
    /// </summary>
    public abstract class IWidget : IXmlSerializable
    {
        /// <summary>
        /// Pointer to a sorting comparer object that sorts widget types by ID.
        /// </summary>
        private static IWidgetComparer ms_oComparer = new IWidgetComparer();
        /// <summary>
        /// Position of the widget on-screen, in screen space coordinates.
        /// </summary>
        protected Vector2 m_ScreenPosition = GameCore.ms_oCenterPoint;
        /// <summary>
        /// The type of widget. Used in network communication. For warping, it is important
        /// that at all times, all the widget types match on their variables it is reading and
        /// such.
        /// </summary>
        protected WidgetSuperType m_Group;
        /// <summary>
        /// A list of all variables that comprise the widget.
        /// </summary>
        protected List<WidgetParameter> m_oParamList;
        /// <summary>
        /// List of controller slots.
        /// </summary>
        protected List<WidgetParameter> m_oParamListWithControllers;
        /// <summary>
        /// A dictionary for fast lookup of param by name.
        /// </summary>
        protected Dictionary<string, WidgetParameter> m_oParamDictionary;
        /// <summary>
        /// A dictionary for fast lookup of param by name.
        /// </summary>
        protected Dictionary<string, WidgetParameter> m_oParamDictionaryWithControllers;
        /// <summary>
        /// A list of controller slots, if any.
        /// </summary>
        protected List<ControllerSlot> m_oControllerSlots;
        /// <summary>
        /// Index of the widget on the stack.The first gravity well has the
        /// number 1, the second gravity well in the list has the number 2, etc.,
        /// and similarly for other widget types. The number is calculated by the 
        /// class itself during the Activate method, which uses the Widget
        /// Dictionary. This number will then appear in the name of the 
        /// widget, for example "Heat Source #1", "Gravity Well #13", etc.
        /// </summary>
        private int m_nWidgetNumber = 0;
        /// <summary>
        /// True if the widget will operate on the cloth, otherwise false.
        /// </summary>
        private bool m_bActive;
        /// <summary>
        /// Display name of the widget. This is what appears in the editor's
        /// overlay list of widgets.
        /// </summary>
        private string m_szDisplayName = "";
        /// <summary>
        /// Applied preset ID.
        /// </summary>
        public int m_AppliedPresetID = -1;

        /// <summary>
        /// Get the render mode of the widget.
        /// </summary>
        public abstract WidgetRenderMode RenderMode
        {
            get;
        }

        /// <summary>
        /// Construct a new widget.
        /// </summary>
        public IWidget()
        {
        }

        /// <summary>
        /// Return a static IWidgetComparer object that lets widgets be sorted,
        /// using a variety of similar functions implemented in IWidgetComparer.
        /// </summary>
        public static IWidgetComparer Comparer
        {
            get { return ms_oComparer; }
        }

        /// <summary>
        /// Return the widget type.
        /// </summary>
        public WidgetSuperType Group
        {
            get { return m_Group; }
        }

        /// <summary>
        /// Duplicate a widget with its current properties. The duplicated widget will
        /// receive a screen position a bit to the right of the original.
        /// </summary>
        /// <returns></returns>
        public IWidget Duplicate()
        {
            // Create a new instance of the current widget. Only screen position
            // should really not be identical with a clone.
            IWidget oNew = WidgetDictionary.CreateWidgetByID(this.GetWidgetClassID());

            // Get the creation parameters of both
            List<WidgetParameter> oScalarParams = this.GetCreationParameterSet(false, false);
            // Both lists come from the same class, so they have the same count and order, and
            // values are copied by position.
            List<WidgetParameter> oScalarParams2 = oNew.GetCreationParameterSet(false, false);
            // Set the values of the clone to be same as the original
            for (int i = 0; i < oScalarParams2.Count; i++)
            {
                oScalarParams2[i].SetValue(oScalarParams[i].GetValue());
            }
            // Do the same with controller slots
            List<ControllerSlot> oSlots1 = GetControllerSlots();
            List<ControllerSlot> oSlots2 = oNew.GetControllerSlots();
            // Slots are matched by index too; both lists are filled by the same
            // PopulateControllerSlots override.
            for (int i = 0; i < oSlots1.Count; i++)
            {
                oSlots2[i].m_Connected = oSlots1[i].m_Connected;
                oSlots2[i].m_Multiplier = oSlots1[i].m_Multiplier;
                oSlots2[i].m_MinimumMultiplier = oSlots1[i].m_MinimumMultiplier;
                oSlots2[i].m_MaximumMultiplier = oSlots1[i].m_MaximumMultiplier;
                if (oSlots1[i] is ColorControllerSlot && oSlots2[i] is ColorControllerSlot)
                {
                    (oSlots2[i] as ColorControllerSlot).ColorValue = (oSlots1[i] as ColorControllerSlot).ColorValue;
                }
            }

            // The clone sits 32 pixels to the right, e.g. (100, 50) becomes (132, 50).
            oNew.ScreenPosition = this.ScreenPosition + new Vector2(32.0f, 0.0f);
            return oNew;
            
        }

        /// <summary>
        /// A name that will appear for the widget in networking communications and in
        /// saving and loading.
        /// </summary>
        public string Name
        {
            get
            {
                // Comes from the class description, so all widgets of one class share it;
                // DisplayName adds the number.
                return GetWidgetClassDesc().GetClassName();
            }
        }

        /// <summary>
        /// Display name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return m_szDisplayName;
            }
        }

        /// <summary>
        /// Get widget number.
        /// </summary>
        public int WidgetNumber
        {
            get
            {
                return m_nWidgetNumber;
            }
        }

        /// <summary>
        /// Is widget active?
        /// </summary>
        public bool IsActive
        {
            get
            {
                return m_bActive;
            }
        }

        /// <summary>
        /// Get/set screen position.
        /// </summary>
        public Vector2 ScreenPosition
        {
            get
            {
                return m_ScreenPosition;
            }
            set
            {
                m_ScreenPosition = value;
            }
        }

        /// <summary>
        /// Update the widget.
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Update(GameTime gameTime)
        {
            // If no control slots have been created yet, do so now
            if (m_oControllerSlots == null)
            {
                // Called for its side effect of filling m_oControllerSlots; the loop below would
                // otherwise dereference null.
                GetControllerSlots();
            }
            
            // Let controller slots update themselves
            for (int i = 0; i < m_oControllerSlots.Count; i++)
            {
                m_oControllerSlots[i].Update(gameTime);
            }
        }

        /// <summary>
        /// Update widget editing input. If left stick move is true, moving the left 
        /// analog joysticks will move the widget around. 
        ///
        /// This is an overridable function in case a widget needs to listen to
        /// input for extending. For example, moving the gravity well direction
        /// forward and backward happens via the arrow keys, and does not need to
        /// use whether the left stick move state is true or false.
        /// </summary>
        /// <param name="gameTime">Current game time.</param>
        /// <param name="bLeftStickMove">Whether to listen to left stick movement.</param>
        public virtual void UpdateEditingInput(GameTime gameTime, bool bLeftStickMove)
        {
            // Keyboard keys
            bool bLeft          = LorlaRix.Sensor.SensorXNAKeyboard.IsKeyDown(Keys.NumPad4);
            bool bRight         = LorlaRix.Sensor.SensorXNAKeyboard.IsKeyDown(Keys.NumPad6);
            bool bUp            = LorlaRix.Sensor.SensorXNAKeyboard.IsKeyDown(Keys.NumPad8);
            bool bDown          = LorlaRix.Sensor.SensorXNAKeyboard.IsKeyDown(Keys.NumPad2);

            // The path on screen is adjusted linearly: 100 pixels per second
            float fScreenMovePerSecond  = 100.0f; 

            // Move the widget on screen 
            Vector2 oScreenMove = Vector2.Zero;
            
            // Do movement by keypad
            if (bLeft)                      { oScreenMove.X -= 1.0f; }
            if (bRight)                     { oScreenMove.X += 1.0f; }
            if (bUp)                        { oScreenMove.Y -= 1.0f; }
            if (bDown)                      { oScreenMove.Y += 1.0f; }

           // Do movement by gamepad. Find the first one that has some real input.
           float fGamePadEpsilonSquared = 0.25f*0.25f; 
           
           // Check right thumbstick gamepads
           if (SensorXNAGamePad.CurrentState[0].ThumbSticks.Right.LengthSquared() > fGamePadEpsilonSquared)
           {
               oScreenMove = SensorXNAGamePad.CurrentState[0].ThumbSticks.Right;
               // Stick Y is positive upward while screen Y grows downward, hence the sign flip.
               oScreenMove.Y *= -1.0f;
           }
           else if (SensorXNAGamePad.CurrentState[1].ThumbSticks.Right.LengthSquared() > fGamePadEpsilonSquared)
           {
               oScreenMove = SensorXNAGamePad.CurrentState[1].ThumbSticks.Right;
               oScreenMove.Y *= -1.0f;
           }
           else if (SensorXNAGamePad.CurrentState[2].ThumbSticks.Right.LengthSquared() > fGamePadEpsilonSquared)
           {
               oScreenMove = SensorXNAGamePad.CurrentState[2].ThumbSticks.Right;
               oScreenMove.Y *= -1.0f;
           }
           else if (SensorXNAGamePad.CurrentState[3].ThumbSticks.Right.LengthSquared() > fGamePadEpsilonSquared)
           {
               oScreenMove = SensorXNAGamePad.CurrentState[3].ThumbSticks.Right;
               oScreenMove.Y *= -1.0f;
           }
           // Check left thumbstick gamepads only if left stick moving selected
           else if (bLeftStickMove)
           {
               if (SensorXNAGamePad.CurrentState[0].ThumbSticks.Left.LengthSquared() > fGamePadEpsilonSquared)
               {
                   oScreenMove = SensorXNAGamePad.CurrentState[0].ThumbSticks.Left;
                   oScreenMove.Y *= -1.0f;
               }
               else if (SensorXNAGamePad.CurrentState[1].ThumbSticks.Left.LengthSquared() > fGamePadEpsilonSquared)
               {
                   oScreenMove = SensorXNAGamePad.CurrentState[1].ThumbSticks.Left;
                   oScreenMove.Y *= -1.0f;
               }
               else if (SensorXNAGamePad.CurrentState[2].ThumbSticks.Left.LengthSquared() > fGamePadEpsilonSquared)
               {
                   oScreenMove = SensorXNAGamePad.CurrentState[2].ThumbSticks.Left;
                   oScreenMove.Y *= -1.0f;
               }
               else if (SensorXNAGamePad.CurrentState[3].ThumbSticks.Left.LengthSquared() > fGamePadEpsilonSquared)
               {
                   oScreenMove = SensorXNAGamePad.CurrentState[3].ThumbSticks.Left;
                   oScreenMove.Y *= -1.0f;
               }
           }

            // Do the move.
            m_ScreenPosition += oScreenMove * ( (float)gameTime.ElapsedGameTime.TotalSeconds * fScreenMovePerSecond );


        }

        /// <summary>
        /// Populate the list with parameters that are plain values, such as x, y, z, floats, etc.
        /// </summary>
        /// <param name="paramList"></param>
        public virtual void PopulateCreationParameterSet(List<WidgetParameter> paramList)
        {
            // If ControllerSlots parameters are requested, add those at the end
            if (paramList == m_oParamListWithControllers)
            {
                List<ControllerSlot> slotList = GetControllerSlots();
                for (int i = 0; i < slotList.Count; i++)
                {
                    // Names come out as "_ControllerSlot_0_ControllerIndex" and
                    // "_ControllerSlot_0_Multiplier", the exact pattern SetParameterFromString
                    // parses back.
                    string szStartPrefix = "_ControllerSlot_" + i.ToString() + "_";
                    WidgetIntParameter intParam = new WidgetIntParameter();
                    intParam.m_Name = szStartPrefix + "ControllerIndex";
                    if (slotList[i].m_Connected != null)
                    {
                        intParam.m_Value = slotList[i].m_Connected.m_Index;
                    }
                    else
                    {
                        // -1 marks a slot with no controller, the same value the load and packet
                        // code test for.
                        intParam.m_Value = -1;
                    }
                    paramList.Add(intParam);

                    // If a color controller slot and no controller connected, make it widget color parameter.
                    if (slotList[i] is ColorControllerSlot && slotList[i].m_Connected == null)
                    {
                        WidgetColorParameter colorParam = new WidgetColorParameter();
                        colorParam.m_Name = szStartPrefix + "Multiplier";
                        colorParam.m_Value = (slotList[i] as ColorControllerSlot).ColorValue;
                        paramList.Add(colorParam);
                    }
                    else
                    {
                        WidgetFloatParameter valueParam = new WidgetFloatParameter();
                        valueParam.m_Name = szStartPrefix + "Multiplier";
                        valueParam.m_Value = slotList[i].m_Multiplier;
                        paramList.Add(valueParam);
                    }
                }
            }
        }

        /// <summary>
        /// Get the creation parameter set.
        /// </summary>
        /// <param name="bAddControllerSlots"></param>
        public List<WidgetParameter> GetCreationParameterSet(bool bAddControllerSlots, bool bRecreateList)
        {
            if (bAddControllerSlots == true)
            {
                // The field is assigned before populating because PopulateCreationParameterSet
                // compares the list it receives with this field. Recreating replaces the list
                // object, and dictionaries already built from the earlier list keep the earlier
                // parameter objects.
                if (m_oParamListWithControllers == null || bRecreateList)
                {
                    m_oParamListWithControllers = new List<WidgetParameter>();
                    PopulateCreationParameterSet(m_oParamListWithControllers);
                }
                return m_oParamListWithControllers;
            }
            else
            {
                if (m_oParamList == null || bRecreateList)
                {
                    m_oParamList = new List<WidgetParameter>();
                    PopulateCreationParameterSet(m_oParamList);
                }
                return m_oParamList;
            }

        }


        /// <summary>
        /// Return a dictionary for the creation parameters.
        /// </summary>
        /// <param name="bAddControllerSlots"></param>
        /// <returns></returns>
        public Dictionary<string, WidgetParameter> GetCreationParameterDictionary(bool bAddControllerSlots)
        {
            if (bAddControllerSlots)
            {
                // Built once from the cached list. Dictionary.Add throws on a repeated name, so
                // parameter names must be unique within a widget.
                if (m_oParamDictionaryWithControllers == null)
                {
                    List<WidgetParameter> oList = GetCreationParameterSet(bAddControllerSlots, false);
                    m_oParamDictionaryWithControllers = new Dictionary<string, WidgetParameter>(oList.Count);
                    for (int i = 0; i < oList.Count; i++)
                    {
                        m_oParamDictionaryWithControllers.Add(oList[i].m_Name, oList[i]);
                    }
                }
                return m_oParamDictionaryWithControllers;
            }
            else
            {
                if (m_oParamDictionary == null)
                {
                    List<WidgetParameter> oList = GetCreationParameterSet(bAddControllerSlots, false);
                    m_oParamDictionary = new Dictionary<string, WidgetParameter>(oList.Count);
                    for (int i = 0; i < oList.Count; i++)
                    {
                        m_oParamDictionary.Add(oList[i].m_Name, oList[i]);
                    }
                }
                return m_oParamDictionary;
            }
        }


        /// <summary>
        /// Load a set of parameters given in a dictionary.
        /// </summary>
        /// <param name="paramStrings"></param>
        public void LoadParametersFromStrings(Dictionary<string, string> paramStrings)
        {
            // Load game parameters
            foreach (string Name in paramStrings.Keys)
            {
                // Entries are applied in the dictionary's enumeration order, which matters for the
                // ControllerIndex and Multiplier pair handled in SetParameterFromString.
                this.SetParameterFromString(Name, paramStrings[Name]);
            }

        }

        /// <summary>
        /// Set individual scalar parameters.
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Value"></param>
        public void SetParameterFromString(string Name, string Value)
        {
            // Special case: screen position
            switch (Name)
            {
                case "ScreenPosX":
                    {
                        this.m_ScreenPosition.X = float.Parse(Value);
                        break;
                    }
                case "ScreenPosY":
                    {
                        this.m_ScreenPosition.Y = float.Parse(Value);
                        break;
                    }
                default:
                    {
                        // If this is a controller slot parameter, treat it differently
                        if (Name.Contains("_ControllerSlot_"))
                        {
                            List<ControllerSlot> oSlotList = GetControllerSlots();
                            // After the prefix is removed, a name reads like "3_Multiplier". The
                            // digits up to the first non-digit give the slot index 3. Removing
                            // those digits and the underscore after them leaves the field name
                            // "Multiplier".
                            Name = Name.Replace("_ControllerSlot_", "");
                            int nNumberEndsAt = 0;
                            while (char.IsNumber(Name[nNumberEndsAt]))
                            {
                                nNumberEndsAt++;
                            }
                            string szIndex = Name.Substring(0, nNumberEndsAt);
                            Name = Name.Remove(0, nNumberEndsAt+1);
                            int nIndex = int.Parse(szIndex);
                            switch (Name)
                            {
                                case "ControllerIndex":
                                    {
                                        oSlotList[nIndex].m_LoadTimeControllerIndex = int.Parse(Value);
                                        break;
                                    }
                                case "Multiplier":
                                    {
                                        // A color slot keeps its value under "Multiplier" only
                                        // when no controller index was loaded. This therefore
                                        // relies on the slot's "ControllerIndex" entry having been
                                        // applied first, and WriteXml writes that entry before the
                                        // multiplier for each slot.
                                        if (oSlotList[nIndex] is ColorControllerSlot 
                                            && oSlotList[nIndex].m_LoadTimeControllerIndex == -1)
                                        {
                                            // Parse a color.
                                            string[] _Values = Value.Split();
                                            Color oValue = Color.White;
                                            // The text is "R G B A" as WriteXml writes it: four
                                            // whitespace-separated bytes, each 0 to 255, for
                                            // example "255 128 0 255".
                                            oValue.R = byte.Parse(_Values[0]);
                                            oValue.G = byte.Parse(_Values[1]);
                                            oValue.B = byte.Parse(_Values[2]);
                                            oValue.A = byte.Parse(_Values[3]);
                                            (oSlotList[nIndex] as ColorControllerSlot).ColorValue = oValue;
                                        }
                                        else
                                        {
                                            // Parse a float.
                                            oSlotList[nIndex].m_Multiplier = float.Parse(Value);
                                        }
                                        break;
                                    }
                                default:
                                    { break; }
                            }
                        }
                        else
                        {
                            // Looked up in the list without slot entries, since slot names were
                            // handled above. Unknown names are ignored.
                            Dictionary<string, WidgetParameter> oParamDictionary = GetCreationParameterDictionary(false);
                            if (oParamDictionary.ContainsKey(Name))
                            {
                                oParamDictionary[Name].SetValueFromString(Value);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Turn on the widget, ie. let it start operating on the cloth.
        /// </summary>
        public virtual void Activate()
        {
            // The guard keeps the per-type counter from being incremented or decremented twice for
            // the same widget.
            if (m_bActive == false)
            {
                m_bActive = true;
                RegisterWidgetCount();
            }
        }

        /// <summary>
        /// Turn off the widget, ie. let it stop operating on the cloth.
        /// </summary>
        public virtual void Deactivate()
        {
            if (m_bActive == true)
            {
                m_bActive = false;
                DeRegisterWidgetCount();
            }
        }


        /// <summary>
        /// Set the number and increment per-type widget counter.
        /// </summary>
        public void RegisterWidgetCount()
        {
            // The number is the count after incrementing: with two active gravity wells, the next
            // one activated becomes #3.
            WidgetDictionary.m_ActiveWidgetCount[GetWidgetClassID()]++;
            m_nWidgetNumber = WidgetDictionary.m_ActiveWidgetCount[GetWidgetClassID()];

            m_szDisplayName = this.Name + " #" + m_nWidgetNumber.ToString();
        }

        /// <summary>
        /// Decrement the per-type widget counter.
        /// </summary>
        private void DeRegisterWidgetCount()
        {
            // Only the count drops; the numbers and display names already given to this or other
            // widgets stay as they are.
            WidgetDictionary.m_ActiveWidgetCount[GetWidgetClassID()]--;
        }

        /// <summary>
        /// Populate the list of control slots. For example, if some widget can accept three
        /// controllers and you want to limit it to 1, then just make the GetControlSlots()
        /// function of that widget create only one slot.
        /// </summary>
        /// <param name="slots"></param>
        public virtual void PopulateControllerSlots(List<ControllerSlot> slots)
        {

        }

        

        /// <summary>
        /// Get the list of control slots. 
        /// </summary>
        /// <returns></returns>
        public List<ControllerSlot> GetControllerSlots()
        {
            // Slots are created once per widget, and later calls return the same list.
            if (m_oControllerSlots == null)
            {
                m_oControllerSlots = new List<ControllerSlot>();
                PopulateControllerSlots(m_oControllerSlots);
            }
            return m_oControllerSlots;
        }

        /// <summary>
        /// Draw the widget.
        /// </summary>
        public virtual void Draw()
        {
        }

        /// <summary>
        /// Render features that are pertinent to editing the widget. For example,
        /// draw lines indicating the force that the widget adds on the cloth.
        ///
        /// Also, the parameter that is currently selected is shown.
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void RenderEditMode(GameTime gameTime, WidgetParameter selectedParameter)
        {

        }

        /// <summary>
        /// Get the widget class description.
        /// </summary>
        /// <returns></returns>
        public abstract IWidgetClassDesc GetWidgetClassDesc();

        /// <summary>
        /// Get name.
        /// </summary>
        /// <returns></returns>
        public abstract string GetWidgetClassName();

        /// <summary>
        /// Get ID.
        /// </summary>
        /// <returns></returns>
        public abstract int GetWidgetClassID();

        /// <summary>
        /// Get version.
        /// </summary>
        /// <returns></returns>
        public abstract int GetWidgetClassVersion();
        
        #region IXmlSerializable Members

        /// <summary>
        /// For XML serialization.
        /// </summary>
        /// <returns></returns>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Read the widget from XML.
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // The way widgets are loaded is by reading two lists of strings - first one
            // with name, and second one with the corresponding values.

            // Read strings
            XmlSerializer oSerializer1 = new XmlSerializer(typeof(List<string>));
            // Expects two consecutive serialized string lists, names then values, paired by index
            // as WriteXml writes them.
            List<string> oStringList = oSerializer1.Deserialize(reader) as List<string>;
            List<string> oParamList = oSerializer1.Deserialize(reader) as List<string>;

            // Create dictionary
            Dictionary<string, string> oParamStrings = new Dictionary<string, string>();
            for (int i = 0; i < oStringList.Count; i++)
            {
                // Dictionary.Add throws if a name appears twice.
                oParamStrings.Add(oStringList[i], oParamList[i]);
            }

            // Load from list of strings
            this.LoadParametersFromStrings(oParamStrings);
        }

        /// <summary>
        /// Write widget to XML.
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer oSerializer1 = new XmlSerializer(typeof(List<string>));
            // Slot entries hold values copied when the list was built, so later slot changes are
            // written only after the list has been recreated.
            List<WidgetParameter> oParams = GetCreationParameterSet(true, false);
            List<string> oStringList = new List<string>();
            List<string> oValueList = new List<string>();
            
            // Add screen position
            oStringList.Add("ScreenPosX");
            oStringList.Add("ScreenPosY");
            oValueList.Add(m_ScreenPosition.X.ToString());
            oValueList.Add(m_ScreenPosition.Y.ToString());

            // Iterate and create pairs
            foreach (WidgetParameter param in oParams)
            {
                // Each name must get a value from one of the branches below; a parameter of any
                // other type would leave the two lists out of step.
                oStringList.Add(param.m_Name);
                if (param is WidgetFloatParameter)
                {
                    oValueList.Add((param as WidgetFloatParameter).Value.ToString());
                }
                else if (param is WidgetIntParameter)
                {
                    oValueList.Add((param as WidgetIntParameter).Value.ToString());
                }
                else if (param is WidgetColorParameter)
                {
                    Color val = (param as WidgetColorParameter).Value;
                    oValueList.Add(
                        val.R.ToString() + " "
                       + val.G.ToString() + " "
                       + val.B.ToString() + " "
                       + val.A.ToString()
                        );
                }
            }

            // Serialize
             oSerializer1.Serialize(writer, oStringList);
             oSerializer1.Serialize(writer, oValueList);

             
            
        }

        #endregion

        /// <summary>
        /// Write to a custom data packet.
        /// </summary>
        /// <param name="packet"></param>
        public void WriteToPacket(BinaryWriter packetWriter)
        {
            // Packet layout: X and Y as floats, then the class version as an int, then each plain
            // parameter in list order (float or int as 4 bytes, color as 4 bytes R, G, B, A).
            // After that comes, per slot, an int controller index followed by either a float
            // multiplier or, for a color slot with index -1, 4 color bytes. ReadFromPacket must
            // read in exactly this order.
            packetWriter.Write(m_ScreenPosition.X);
            packetWriter.Write(m_ScreenPosition.Y);

            int nVersion = GetWidgetClassVersion();
            packetWriter.Write(nVersion);

            // Only the plain parameter list is written here; slot data follows separately below.
            List<WidgetParameter> oParams = GetCreationParameterSet(false, false);
            for (int i = 0; i < oParams.Count; i++)
            {
                if (oParams[i] is WidgetFloatParameter)
                {
                    packetWriter.Write((oParams[i] as WidgetFloatParameter).m_Value);
                }
                else if (oParams[i] is WidgetIntParameter)
                {
                    packetWriter.Write((oParams[i] as WidgetIntParameter).m_Value);
                }
                if (oParams[i] is WidgetColorParameter)
                {
                    packetWriter.Write((oParams[i] as WidgetColorParameter).m_Value.R);
                    packetWriter.Write((oParams[i] as WidgetColorParameter).m_Value.G);
                    packetWriter.Write((oParams[i] as WidgetColorParameter).m_Value.B);
                    packetWriter.Write((oParams[i] as WidgetColorParameter).m_Value.A);
                }
            }
             
            // Write controllers
            List<ControllerSlot> oSlots = GetControllerSlots();
            for (int i = 0; i < oSlots.Count; i++)
            {
                if (oSlots[i].m_Connected != null)
                {
                    packetWriter.Write(oSlots[i].m_Connected.m_Index);
                    packetWriter.Write(oSlots[i].m_Multiplier);
                }
                else if (oSlots[i].m_LoadTimeControllerIndex != -1)
                {
                    packetWriter.Write(oSlots[i].m_LoadTimeControllerIndex);
                    packetWriter.Write(oSlots[i].m_Multiplier);
                }
                else
                {
                    packetWriter.Write(-1);
                    if (oSlots[i] is ColorControllerSlot)
                    {
                        packetWriter.Write((oSlots[i] as ColorControllerSlot).ColorValue.R);
                        packetWriter.Write((oSlots[i] as ColorControllerSlot).ColorValue.G);
                        packetWriter.Write((oSlots[i] as ColorControllerSlot).ColorValue.B);
                        packetWriter.Write((oSlots[i] as ColorControllerSlot).ColorValue.A);
                    }
                    else
                    {
                        packetWriter.Write(oSlots[i].m_Multiplier);
                    }
                }
            }
        }

        /// <summary>
        /// Read the creation parameters from a custom data packet.
        /// </summary>
        /// <param name="packet">Data packet.</param>
        public void ReadFromPacket(BinaryReader packetReader)
        {
            
            // Position is read before the version check, so it is applied even when the rest is
            // rejected.
            m_ScreenPosition = new Vector2(
                packetReader.ReadSingle(),
                packetReader.ReadSingle());

            int nVersion = packetReader.ReadInt32();

            // No counts are sent, so the fields can only be read when the version matches and both
            // sides build the same parameter and slot lists in the same order. On a mismatch the
            // remaining bytes for this widget are left unread and only the flag below is set.
            if (nVersion == GetWidgetClassVersion())
            {
                List<WidgetParameter> oParams = GetCreationParameterSet(false, false);
                for (int i = 0; i < oParams.Count; i++)
                {
                    // Values go straight into m_Value rather than through SetValue.
                    if (oParams[i] is WidgetFloatParameter)
                    {
                        (oParams[i] as WidgetFloatParameter).m_Value = packetReader.ReadSingle();
                    }
                    else if (oParams[i] is WidgetIntParameter)
                    {
                        (oParams[i] as WidgetIntParameter).m_Value = packetReader.ReadInt32();
                    }
                    if (oParams[i] is WidgetColorParameter)
                    {
                        (oParams[i] as WidgetColorParameter).m_Value = new Microsoft.Xna.Framework.Color(
                            packetReader.ReadByte(),
                            packetReader.ReadByte(),
                            packetReader.ReadByte(),
                            packetReader.ReadByte()
                            );
                    }
                }

                List<ControllerSlot> oSlots = GetControllerSlots();
                for (int i = 0; i < oSlots.Count; i++)
                {
                    // Only the index is stored here; this method does not connect the slot.
                    oSlots[i].m_LoadTimeControllerIndex = packetReader.ReadInt32();
                    // Mirrors the writer: 4 color bytes only for a color slot whose index is -1,
                    // otherwise a float.
                    if (oSlots[i] is ColorControllerSlot && oSlots[i].m_LoadTimeControllerIndex == -1)
                    {
                         (oSlots[i] as ColorControllerSlot).ColorValue = new Microsoft.Xna.Framework.Color (
                                packetReader.ReadByte(),
                                packetReader.ReadByte(),
                                packetReader.ReadByte(),
                                packetReader.ReadByte()
                                   );
                    }
                    else
                    {
                        oSlots[i].m_Multiplier = packetReader.ReadSingle();
                    }
                }
            }
            else
            {
                CustomVis.ms_bInvalidDataJustEncountered = true;
            }
        }
    }
}
