/*
 * Stores integer IDs for a fixed set of shader property names in static fields of
 * Constants.ShaderProperties when this component wakes.
 */
using UnityEngine;

public class ShaderManager : MonoBehaviour {
   void Awake() {
      // PropertyToID gives the same ID for a name throughout the session, and material calls
      // accept it in place of the string. Any string yields an ID, so each name must match its
      // shader property exactly. Code that reads these fields before this Awake runs sees their
      // earlier values.
      Constants.ShaderProperties.ColourId = Shader.PropertyToID("_Color");
      Constants.ShaderProperties.MuzzleLightTextureId = Shader.PropertyToID("_MuzzleLight");
      Constants.ShaderProperties.MuzzleLightStengthId = Shader.PropertyToID("_MuzzleLightStength");
      Constants.ShaderProperties.DamageColourStrengthId = Shader.PropertyToID("_DamageColorStrength");
      Constants.ShaderProperties.GlobalMovementOffsetId = Shader.PropertyToID("_GlobalMovementOffset");
      Constants.ShaderProperties.FloorYId = Shader.PropertyToID("_FloorY");
      Constants.ShaderProperties.DepthScaleId = Shader.PropertyToID("_DepthScale");
      Constants.ShaderProperties.FailDesaturationId = Shader.PropertyToID("_Fail_Desaturation");
      Constants.ShaderProperties.EmissionStrengthId = Shader.PropertyToID("_EmissionStrength");
      Constants.ShaderProperties.LegsFlailId = Shader.PropertyToID("_LegsFlail");
      Constants.ShaderProperties.ArmsFlailId = Shader.PropertyToID("_ArmsFlail");
      Constants.ShaderProperties.GradientTopId = Shader.PropertyToID("_GradientTop");
      Constants.ShaderProperties.GradientBottomId = Shader.PropertyToID("_GradientBottom");
      Constants.ShaderProperties.GreyScalarId = Shader.PropertyToID("_GreyScalar");
   }
}
