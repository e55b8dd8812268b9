/*
 * Binds the compiled Effects\VSM shader to the AlteredEffect base and resolves its named
 * parameters and techniques into fields. LoadEffect fetches the effect through GameCore's content
 * manager. InitializeParameters then lets the base do its own setup and looks up each parameter
 * and technique by string name once. Later code can then set shader inputs through the stored
 * handles without repeated name lookups. Techniques come in high, medium and low quality tiers,
 * each with a depth technique and a per-pixel technique plus its first-pass variant; only high and
 * medium add normal-mapping variants.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace LorlaRix.Graphics
{
    public class VarianceShadowMappingEffect : AlteredEffect
    {
        /// <summary>
        /// Handles into the effect's parameter collection, filled by name in InitializeParameters;
        /// each stays null until that method runs.
        /// </summary>
        private EffectParameter m_oShadowTextureParam;
        private EffectParameter m_oShadowTextureSizeParam;
        private EffectParameter m_oDiffuseTextureParam;
        private EffectParameter m_oNormalMapTextureParam;
        private EffectParameter m_oWorldViewParam;
        private EffectParameter m_oWorldViewProjParam;
        private EffectParameter m_oCameraPosParam;
        private EffectParameter m_oAmbientLightColorParam;
        private EffectParameter m_oAmbientLightDirectionParam;
        private EffectParameter m_oMaterialSpecularPowerParam;
        private EffectParameter m_oMaterialSpecularColorParam;
        private EffectParameter m_oMaterialDiffuseColorParam;
        private EffectParameter m_oMaterialEmissiveColorParam;
        private EffectParameter m_oLightViewProjParam;
        private EffectParameter m_oLightPositionParam;
        private EffectParameter m_oLightDirectionParam;
        private EffectParameter m_oLightFOVParam;
        private EffectParameter m_oLightLinNearFarParam;
        private EffectParameter m_oLightDistFalloffParam;
        private EffectParameter m_oLightAngleFalloffParam;
        private EffectParameter m_oLightDiffuseColorParam;
        private EffectParameter m_oLightSpecularIntensity;
        private EffectParameter m_oLightProjectionTextureParam;
        private EffectParameter m_oLBRAmountParam;
        private EffectParameter m_oVSMMinVarianceParam;

        protected override void LoadEffect()
        {
            // Assigns mEffect directly. The asset name is relative to the content manager's root
            // and uses a backslash separator, and ContentManager caches loaded assets, so repeated
            // loads return the same Effect instance.
            mEffect = GameCore.mContent.Load<Effect>("Effects\\VSM");
        }

        protected override void InitializeParameters()
        {
            // The base call comes first, so whatever AlteredEffect prepares is in place before
            // this class reads from Effect.
            base.InitializeParameters();

            // Each string must match the name declared in the compiled shader, including case. The
            // lookups are independent of one another, so their order does not matter.
            m_oShadowTextureParam = Effect.Parameters["texShadow"];
            m_oDiffuseTextureParam = Effect.Parameters["DiffuseTexture"];
            m_oNormalMapTextureParam = Effect.Parameters["NormalMap"];
            m_oShadowTextureSizeParam = Effect.Parameters["ShadowTextureSize"];
            m_oWorldViewParam = Effect.Parameters["WorldView"];
            m_oWorldViewProjParam = Effect.Parameters["WorldViewProj"];
            m_oCameraPosParam = Effect.Parameters["CameraPos"];
            m_oAmbientLightColorParam = Effect.Parameters["AmbientLightColor"];
            m_oAmbientLightDirectionParam = Effect.Parameters["AmbientLightDirection"];
            m_oMaterialSpecularPowerParam = Effect.Parameters["MaterialSpecularPower"];
            m_oMaterialSpecularColorParam = Effect.Parameters["MaterialSpecularColor"];
            m_oMaterialDiffuseColorParam = Effect.Parameters["MaterialDiffuseColor"];
            m_oMaterialEmissiveColorParam = Effect.Parameters["MaterialEmissiveColor"];
            m_oLightViewProjParam = Effect.Parameters["LightViewProj"];
            m_oLightDiffuseColorParam = Effect.Parameters["LightDiffuseColor"];
            m_oLightSpecularIntensity = Effect.Parameters["LightSpecularIntensity"];
            m_oLightPositionParam = Effect.Parameters["LightPosition"];
            m_oLightDirectionParam = Effect.Parameters["LightDirection"];
            m_oLightFOVParam = Effect.Parameters["LightFOV"];
            m_oLightLinNearFarParam = Effect.Parameters["LightLinNearFar"];
            m_oLightDistFalloffParam = Effect.Parameters["LightDistFalloff"];
            m_oLightAngleFalloffParam = Effect.Parameters["LightAngleFalloff"];
            m_oLBRAmountParam = Effect.Parameters["LBRAmount"];
            m_oVSMMinVarianceParam = Effect.Parameters["VSMMinVariance"];
            // The environment map and reflectivity handles are filled here, although their fields
            // are declared below the method.
            m_oEnvironmentMapTextureParam = Effect.Parameters["EnvironmentMap"];
            m_oMaterialReflectivityParam = Effect.Parameters["MaterialReflectivity"];
            m_oLightProjectionTextureParam = Effect.Parameters["LightProjectionTexture"];

            // Technique names combine a kind, a quality tier and an optional FirstPass suffix, so
            // switching tier means choosing a different stored field, not a new lookup.
            m_oHighQualityDepthTech = Effect.Techniques["DepthHighQuality"];
            m_oHighQualityNormalMappingFirstPassTech = Effect.Techniques["NormalMappingHighQualityFirstPass"];
            m_oHighQualityNormalMappingTech = Effect.Techniques["NormalMappingHighQuality"];
            m_oHighQualityPerPixelFirstPassTech = Effect.Techniques["PerPixelHighQualityFirstPass"];
            m_oHighQualityPerPixelTech = Effect.Techniques["PerPixelHighQuality"];
            m_oMediumQualityDepthTech = Effect.Techniques["DepthMediumQuality"];
            m_oMediumQualityNormalMappingFirstPassTech = Effect.Techniques["NormalMappingMediumQualityFirstPass"];
            m_oMediumQualityNormalMappingTech = Effect.Techniques["NormalMappingMediumQuality"];
            m_oMediumQualityPerPixelFirstPassTech = Effect.Techniques["PerPixelMediumQualityFirstPass"];
            m_oMediumQualityPerPixelTech = Effect.Techniques["PerPixelMediumQuality"];
            // The low tier resolves only depth and per-pixel techniques; it has no normal-mapping
            // technique.
            m_oLowQualityDepthTech = Effect.Techniques["DepthLowQuality"];
            m_oLowQualityPerPixelFirstPassTech = Effect.Techniques["PerPixelLowQualityFirstPass"];
            m_oLowQualityPerPixelTech = Effect.Techniques["PerPixelLowQuality"];
        }

        private EffectParameter m_oEnvironmentMapTextureParam;
        private EffectParameter m_oMaterialReflectivityParam;
        /// <summary>
        /// Technique handles, null until InitializeParameters resolves them; thirteen in all across
        /// the three quality tiers.
        /// </summary>
        private EffectTechnique m_oHighQualityDepthTech;
        private EffectTechnique m_oHighQualityNormalMappingFirstPassTech;
        private EffectTechnique m_oHighQualityNormalMappingTech;
        private EffectTechnique m_oHighQualityPerPixelFirstPassTech;
        private EffectTechnique m_oHighQualityPerPixelTech;
        private EffectTechnique m_oMediumQualityDepthTech;
        private EffectTechnique m_oMediumQualityNormalMappingFirstPassTech;
        private EffectTechnique m_oMediumQualityNormalMappingTech;
        private EffectTechnique m_oMediumQualityPerPixelFirstPassTech;
        private EffectTechnique m_oMediumQualityPerPixelTech;
        private EffectTechnique m_oLowQualityDepthTech;
        private EffectTechnique m_oLowQualityPerPixelFirstPassTech;
        private EffectTechnique m_oLowQualityPerPixelTech;
    }
}
