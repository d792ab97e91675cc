using UnityEngine;

/// <summary>
/// The play space's chat button; it shows only in an online match, where there is someone to chat
/// with.
/// </summary>
public class ChatButton : MonoBehaviour
{
    public PlaySpaceChat Chat;

    public void InitializeButton()
    {
        gameObject.SetActive(PlatformManager.Instance.IsInGame);
    }

    public void OnChatClick()
    {
        if (Chat.IsChatOpen)
        {
            Chat.CloseChat();
        }
        else
        {
            Chat.OpenChat();
        }
    }
}
