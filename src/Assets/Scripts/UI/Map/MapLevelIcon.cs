/*
 * Picks a mesh and main texture for a map level icon from the parent selector's level definition.
 * Briefing and tutorial levels, boss missions and other levels each choose by unlock and
 * completion state. The texture goes through a property block, so the shared material is not
 * edited. In the editor, ticking refreshIcon reapplies the icon when the object is selected.
 */
using UnityEngine;

public class MapLevelIcon : MonoBehaviour
{
	public Mesh lockedMesh;
	public Mesh unlockedMesh;
	public Mesh completedMesh;
	public Mesh briefingMesh;
	public Mesh bossLockedMesh;
	public Mesh bossUnlockedMesh;
	public Mesh bossCompletedMesh;

	public Texture lockedTexture;
	public Texture unlockedTexture;
	public Texture completedTexture;
	public Texture briefingTexture;
	public Texture bossLockedTexture;
	public Texture bossUnlockedTexture;
	public Texture bossCompletedTexture;

	public Mesh medalEarned;
	public Mesh medalGrey;

	public bool refreshIcon;
	MeshFilter mesh;
	Renderer Renderer;
	MaterialPropertyBlock textureBlock;
	public MapLevelSelector mapSelector;

	void Awake()
	{
		mapSelector = GetComponentInParent<MapLevelSelector>();
	}

	public void SetIcon()
	{
		// The property block is created once and reused on later calls.
		if (textureBlock == null)
		{
			textureBlock = new MaterialPropertyBlock();
		}

		// The selector is looked up again if Awake did not find one; with no selector the icon is
		// left unchanged.
		if(mapSelector == null)
		{
			mapSelector = GetComponentInParent<MapLevelSelector>();
		}

		if(mapSelector == null)
		{
			return;
		}

		LevelDefinition levelDefinition = mapSelector.levelDefinition;

		Renderer = GetComponent<Renderer>();
		mesh = GetComponent<MeshFilter>();

		// This branch is tested first and ignores completion, so briefing and tutorial levels only
		// switch between briefing and locked art.
		if(levelDefinition.levelType == LevelType.Briefing || levelDefinition.levelType == LevelType.Tutorial)
		{
			if(levelDefinition.IsUnlocked)
			{
				textureBlock.SetTexture("_MainTex", briefingTexture);
				mesh.sharedMesh = briefingMesh;
			}
			else
			{
				textureBlock.SetTexture("_MainTex", lockedTexture);
				mesh.sharedMesh = lockedMesh;
			}
		}
		else if(levelDefinition.isBossMission)
		{
            // Locked is tested before complete, so a level that is complete but locked still shows
            // the locked art.
            if (!levelDefinition.IsUnlocked)
            {
                textureBlock.SetTexture("_MainTex", bossLockedTexture);
                mesh.sharedMesh = bossLockedMesh;
            }
			else if (levelDefinition.IsComplete)
			{
				textureBlock.SetTexture("_MainTex", bossCompletedTexture);
				mesh.sharedMesh = bossCompletedMesh;
			}
			else
			{
				textureBlock.SetTexture("_MainTex", bossUnlockedTexture);
				mesh.sharedMesh = bossUnlockedMesh;
			}
		}
		else
		{
			if(!levelDefinition.IsUnlocked)
			{
				textureBlock.SetTexture("_MainTex", lockedTexture);
				mesh.sharedMesh = lockedMesh;
			}
			else if (levelDefinition.IsComplete)
			{
				textureBlock.SetTexture("_MainTex", completedTexture);
				mesh.sharedMesh = completedMesh;
			}
			else
			{
				textureBlock.SetTexture("_MainTex", unlockedTexture);
				mesh.sharedMesh = unlockedMesh;				
			}
		}

		Renderer.SetPropertyBlock(textureBlock);
		Renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
	}

	void OnDrawGizmosSelected()
	{
        // In edit mode refreshIcon works as a one-shot button: it is cleared, then the icon is
        // rebuilt.
        if (!Application.isPlaying)
        {
            if (refreshIcon)
            {
                refreshIcon = false;
                SetIcon();
            }
        }
    }
}
