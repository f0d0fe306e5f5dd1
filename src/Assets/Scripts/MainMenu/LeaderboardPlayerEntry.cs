/*
 * Shows one leaderboard row and fills its avatar either from a texture passed in or by downloading
 * one from a URL in a coroutine. A missing URL, a failed download or a null texture falls back to
 * the texture the avatar material had when the entry woke.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class LeaderboardPlayerEntry : MonoBehaviour
{
    public TextMeshPro playerName;
    public TextMeshPro rank;
    public TextMeshPro score;
    public Renderer avatarRenderer;

    public string playerId;

    Texture defaultAvatar;

    void Awake()
    {
        // Read from the shared material before any per-entry material is assigned, so it holds the
        // prefab's original texture for use as the fallback.
        defaultAvatar = avatarRenderer.sharedMaterial.mainTexture;
    }

    public void SetAvatar(string avatarURL)
    {
        if (string.IsNullOrEmpty(avatarURL))
        {
            SetAvatarTexture(null);
            return;
        }

        StartCoroutine(LoadAvatar(avatarURL));
    }

    System.Collections.IEnumerator LoadAvatar(string avatarURL)
    {
        var loadAvatar = UnityWebRequestTexture.GetTexture(avatarURL);
        yield return loadAvatar.SendWebRequest();

        // Avatar load done.
        if (loadAvatar.error != null)
        {
            SetAvatarTexture(null);
        }
        else
        {
            SetAvatarTexture(DownloadHandlerTexture.GetContent(loadAvatar));
        }
    }

    public void SetAvatarTexture(Texture avatar)
    {
        Texture avatarTex = avatar != null ? avatar : defaultAvatar;
        avatarRenderer.material.mainTexture = avatarTex;
    }
}
