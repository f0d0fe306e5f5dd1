/*
 * A level sequence step that, on start, switches the environment tile controller to the given tile
 * set. It logs an error when no controller is set, and either way ends the step at once.
 */
using UnityEngine;

public class SequencedBackgroundTileSetChange : LevelSequence
{
  public EvironmentTileController tileSetController;
  public EnvironmentTileSet tileSet;

  private SequencedBackgroundTileSetChange() => this.onSequenceStart += new System.Action<LevelSequence>(this.ChangeTileSet);

  public void ChangeTileSet(LevelSequence sequence)
  {
    if (this.tileSetController != null)
      this.tileSetController.ChangeTileSet(this.tileSet);
    else
      Debug.LogError((object) "tileSetController == null");
    this.EndSequence();
  }

  private void OnDrawGizmos()
  {
    if (Application.isPlaying)
      return;
    string str;
    if (this.tileSetController != null && this.tileSet != null)
      str = ((Object) ((Component) this.tileSetController).gameObject).name + "SequencedBackgroundTileSetChange - " + ((Object) this.tileSet).name;
    else
      str = "SequencedBackgroundTileSetChange - Null tileSetController or tileSet";
    if (((Object) ((Component) this).gameObject).name == str)
      return;
    ((Object) ((Component) this).gameObject).name = str;
  }
}
