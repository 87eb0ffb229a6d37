/*
 * One leaderboard row. SetAvatar puts the default sprite up at once, then asks NetworkHelper for
 * the avatar, and onImageLoaded swaps it in when it arrives.
 */
using UnityEngine;

public class LeaderboardItem : MonoBehaviour
{
    public TextSetter place;
    public TextSetter pname;
    public TextSetter fname;
    public TextSetter lname;
    public TextSetter score;
    public SpriteRenderer avaRenderer;
    public Sprite defSprite;
    public LeaderboardPanel panel;

    public void SetAvatar(string ava, string uid)
    {
        // Replaces whatever picture the row showed before, while the new one loads.
        onImageLoaded(null);
        Singleton<NetworkHelper>.Instance.LoadSprite(ava,
            onImageLoaded, string.Empty, true, "uid_" + uid);
    }

    public void onImageLoaded(Sprite sprite)
    {
        if (avaRenderer != null)
        {
            // A null sprite shows defSprite.
            if (sprite == null)
            {
                avaRenderer.sprite = defSprite;
            }
            else
            {
                avaRenderer.sprite = sprite;
            }
        }
    }    
}
