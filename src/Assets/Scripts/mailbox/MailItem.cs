/*
 * Visual entry for one friend request. It holds its RequestsData, toggles a check mark through the
 * Selected property, and loads an avatar sprite through NetworkHelper into its renderer.
 */
using UnityEngine;

/// <summary>
/// Compile visual mail item.
/// </summary>
public class MailItem : ButtonBehaviour
{
    public TextSetter text1;
    public TextSetter text2;
    public GameObject check;
    public GameObject live;
    public GameObject key;
    public SpriteRenderer avaRenderer;

    private WindowHelpYourFriends.RequestsData data;
    /// <summary>
    /// Starts true, but the check object is only synced when Selected is assigned.
    /// </summary>
    private bool selected = true;

    public bool Selected
    {
        get
        {
            return selected;
        }
        set
        {
            selected = value;
            Refresh();
        }
    }


    public WindowHelpYourFriends.RequestsData Data
    {
        get
        {
            return data;
        }

        set
        {
            data = value;
        }
    }

    [Signal]
    void Check()
    {
        // Flipping through the property runs Refresh, which shows or hides the check object.
        Selected = !Selected;
    }

    void Refresh()
    {
        check.SetActive(Selected);
    }

    public void SetAvatar(string ava, string uid)
    {
        try
        {
            if (avaRenderer != null)
            {
                // The sprite arrives later through the onImageLoaded callback, not as a return
                // value; exceptions thrown here are logged.
                Singleton<NetworkHelper>.Instance.LoadSprite(ava,
                    onImageLoaded, string.Empty, true, "uid_" + uid);
            }
        }
        catch
        {
            Logging.LogWarning("[MailItem] SetAvatar dropped");
        }
    }

    public void onImageLoaded(Sprite sprite)
    {
        try
        {
            // Checked again because the callback runs after loading, when the renderer may already
            // be destroyed.
            if (avaRenderer != null)
            {
                avaRenderer.sprite = sprite;
            }
        }
        catch
        {
            Logging.LogWarning("[MailItem] onImageLoaded dropped");
        }
    }
}
