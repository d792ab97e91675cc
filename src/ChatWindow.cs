/*
 * Serializable group of a chat window's parent rect, content rect and tab button.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ChatWindow
{
    public RectTransform ParentTransform;
    public RectTransform Content;
    public Button TabButton;
}
