/*
 * Describes one kind of widget: subclasses supply its name, factory, icon, numeric class ID and
 * version, and category, while this base class adds defaults and preset handling. Presets live in
 * the list returned by GetPresets. LoadPresets fills that list from the content asset "Widget
 * Presets\<class name>", and SavePresets writes it out as a .wps file. AddPreset snapshots a
 * widget's current parameters into a named preset, saves the list and applies the preset back.
 * ApplyPreset copies a stored preset onto a widget. LoadPresets, ApplyPreset and AddPreset return
 * early unless HasPresets is true, while SavePresets instead skips a null list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix.GUI;
using LorlaRix;
using System.IO;

namespace Gravity.Editing.Widgets
{
    /// <summary>
    /// This is the base class for Widget class descriptors.
    /// </summary>
    public abstract class IWidgetClassDesc
    {
        #region Abstract Functions

        /// <summary>
        /// The returned name doubles as the preset asset and file name used by LoadPresets and
        /// SavePresets.
        /// </summary>
        public abstract String GetClassName();

        public abstract IWidget Create();

        public abstract Texture2D GetIcon();

        /// <summary>
        /// ApplyPreset rejects any preset whose stored class ID or version differs from the
        /// widget's, so changing either causes previously saved presets to be skipped.
        /// </summary>
        public abstract int GetClassID();

        public abstract int GetClassVersion();

        public abstract WidgetCategory Category
        {
            get;
        }

        #endregion

        #region Public Properties

        public virtual bool IsSingleton
        {
            get { return false; }
        }

        public virtual String Description
        {
            get { return "This is a default description.  Please override the \"Description\" property of IWidget!"; }
        }

        #endregion

        #region Helper Functions
        /// <summary>
        /// Returning null here only fits with HasPresets returning false, because LoadPresets and
        /// ApplyPreset use this list without a null check once HasPresets is true.
        /// </summary>
        public virtual WidgetPresetList GetPresets()
        {
            return null;
        }

        public virtual bool HasPresets()
        {
            return false;
        }

        public void LoadPresets()
        {
            if (!HasPresets())
                return;

            WidgetPresetList presets = GetPresets();

            // The loaded entries are copied into the existing list object rather than replacing
            // it, so whatever holds that list sees them; if the load throws, the exception is
            // swallowed and the list keeps its previous contents.
            try
            {
                WidgetPresetList loadedPresets = GameCore.mContent.Load<WidgetPresetList>("Widget Presets\\" + GetClassName());
                presets.m_oPresets = loadedPresets.m_oPresets;
            }
            catch
            {
                presets = new WidgetPresetList();
            }
        }

        public void SavePresets()
        {
            WidgetPresetList presets = GetPresets();

            if (presets != null)
            {
                DirectoryInfo debugFolderInfo = new DirectoryInfo(Directory.GetCurrentDirectory());
                debugFolderInfo = debugFolderInfo.Parent.Parent.Parent.Parent; // This is the base folder of the project
                // Writes to <project base>\GravityCore\Content\Widget Presets\<class name>.wps, so
                // a class named "Comet" saves to Comet.wps.
                presets.SaveToFile(debugFolderInfo.FullName + "\\GravityCore\\Content\\Widget Presets\\" + GetClassName() + ".wps");
            }
        }

        public void ApplyPreset(IWidget Widget, int Index)
        {
            if (!HasPresets())
                return; // no presets to apply for this Widget type!

            WidgetPresetList presets = GetPresets();
            int size = presets.m_oPresets.Count;
            if (size == 0)
                return; // no presets!  Don't crash :P

            // Out-of-range indices are wrapped once by the list length, so with 4 presets Index -1
            // selects 3 and Index 4 selects 0, letting callers step past either end.
            int nNewPresetId = Index;

            if (nNewPresetId < 0)
                nNewPresetId = nNewPresetId + size;
            if (nNewPresetId >= size)
                nNewPresetId = nNewPresetId - size;

            WidgetPreset preset = presets.m_oPresets[nNewPresetId];
            List<WidgetParameter> pSet = Widget.GetCreationParameterSet(true, false);
            // A preset is applied only if it has as many parameters as the widget's current
            // creation set and was saved for the same class ID and version; otherwise the widget
            // is left untouched.
            if (preset.Parameters.Count != pSet.Count
                || preset.WidgetClassID != Widget.GetWidgetClassID()
                || preset.WidgetClassVersion != Widget.GetWidgetClassVersion())
            {
                return; // Invalid preset?
            }

            for (int i = 0; i < preset.Parameters.Count; i++ )
            {
                // Parameters whose names start with "_Controller" are set through the widget by
                // name; a Color is first formatted as "R G B A", e.g. "255 128 0 255", and any
                // other value uses its ToString.
                if (preset.Parameters[i].m_Name.StartsWith("_Controller"))
                {
                    if (preset.Parameters[i].GetValue() is Color)
                    {
                        Color c = (Color)preset.Parameters[i].GetValue();
                        string colorString = c.R + " " + c.G + " " + c.B + " " + c.A;
                        Widget.SetParameterFromString(preset.Parameters[i].m_Name, colorString);
                    }
                    else
                        Widget.SetParameterFromString(preset.Parameters[i].m_Name, preset.Parameters[i].GetValue().ToString());
                }
                else
                {
                    // All other parameters are matched by position, so the preset's parameter
                    // order must match the order GetCreationParameterSet returns.
                    pSet[i].SetValue(preset.Parameters[i].GetValue());
                }
            }
            // Records the wrapped index of the preset the widget now uses.
            Widget.m_AppliedPresetID = nNewPresetId;
        }

        /// <summary>
        /// Returns false when this class has no presets or the widget's descriptor returns no list;
        /// otherwise stores the preset, saves and applies it, and returns true.
        /// </summary>
        public virtual bool AddPreset(IWidget widget, string Name)
        {
            if (!HasPresets())
                return false; // no presets to add for this widget type!

            // Works on the widget's own descriptor and its preset list rather than on this
            // instance.
            IWidgetClassDesc desc = widget.GetWidgetClassDesc();
            WidgetPresetList presets = desc.GetPresets();
            if (presets != null)
            {
                WidgetPreset newPreset = null;
                // An existing preset with the same name is reused and overwritten rather than
                // duplicated; if several share the name, the last one found is used.
                for (int i = 0; i < presets.m_oPresets.Count; i++)
                {
                    if (presets.m_oPresets[i].Name == Name)
                    {
                        newPreset = presets.m_oPresets[i];
                        newPreset.Parameters.Clear();
                    }
                }

                if (newPreset == null)
                {
                    newPreset = new WidgetPreset();
                }

                newPreset.Name = Name;
                newPreset.WidgetClassID = widget.GetWidgetClassID();
                newPreset.WidgetClassVersion = widget.GetWidgetClassVersion();
                List<WidgetParameter> pSet = widget.GetCreationParameterSet(true, true);
                newPreset.Parameters = new List<WidgetParameter>(pSet.Count);
                for (int i = 0; i < pSet.Count; i++)
                {
                    // Stores clones so the preset does not hold the widget's live parameter
                    // objects.
                    newPreset.Parameters.Add(pSet[i].Clone());
                }
                if (!presets.m_oPresets.Contains(newPreset))
                    presets.m_oPresets.Add(newPreset);
                desc.SavePresets();
                // Applying the new preset right away sets the widget's applied preset index to its
                // position in the list.
                ApplyPreset(widget, presets.m_oPresets.IndexOf(newPreset));
                return true;
            }
            return false;
        }
        #endregion // Helper Functions
    }
}
