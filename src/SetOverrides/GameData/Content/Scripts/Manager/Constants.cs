/// <summary>
/// Shared constants: integer shader-property ids that rendering code passes to material setters,
/// and string unlock ids for tutorials.
/// </summary>
public static class Constants
{
   /// <summary>
   /// Each field is an int property id of the kind Unity's Material setters accept in place of a
   /// name; ScreenFlashVignette passes ColourId to SetColor.
   /// </summary>
   public static class ShaderProperties
   {
      public static int ColourId;
      public static int MuzzleLightTextureId;
      public static int MuzzleLightStengthId;
      public static int DamageColourStrengthId;
      public static int GlobalMovementOffsetId;
      public static int FloorYId;
      public static int DepthScaleId;
      public static int FailDesaturationId;
      public static int EmissionStrengthId;
      public static int LegsFlailId;
      public static int ArmsFlailId;
      public static int GradientTopId;
      public static int GradientBottomId;
      public static int GreyScalarId;
   }

   // Tutorial unlock ids (UnlockablesManager); TutorialManager.SkipTutorials unlocks every one of them.
   public class TutorialFlags
   {
      /// <summary>
      /// Each value equals its field's name, so an id seen in saved data names its constant
      /// directly.
      /// </summary>
      public static string TUTORIAL_LEVEL = "TUTORIAL_LEVEL";
      public static string TUTORIAL_JUMP = "TUTORIAL_JUMP";
      public static string TUTORIAL_HOSTAGE_RESCUE = "TUTORIAL_HOSTAGE_RESCUE";
      public static string TUTORIAL_DANGER_SHOT = "TUTORIAL_DANGER_SHOT";
      public static string TUTORIAL_GRENADE = "TUTORIAL_GRENADE";
      public static string TUTORIAL_MISSILE = "TUTORIAL_MISSILE";
      public static string TUTORIAL_REVIVE = "TUTORIAL_REVIVE";
      public static string TUTORIAL_WEAPON_AUTOMATIC = "TUTORIAL_WEAPON_AUTOMATIC";
      public static string TUTORIAL_GAME_COMPLETE = "TUTORIAL_GAME_COMPLETE";
   }
}
