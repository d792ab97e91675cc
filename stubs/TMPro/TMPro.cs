// Stands in for TextMeshPro (TMPro): texts that hold text, colour and style, and the TMP input field.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1
    }

    public abstract class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public FontStyles fontStyle { get; set; }
        public float fontSize { get; set; } = 36f;
        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);

        public void SetText(string sourceText) { text = sourceText; }

        /// <summary>
        /// Measured plainly, with no font: each character is half the font size wide and each line
        /// 1.2 font sizes high; the width is that of the longest line.
        /// </summary>
        public Vector2 GetPreferredValues()
        {
            string[] lines = (text ?? "").Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Math.Max(longest, line.TrimEnd('\r').Length);
            return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize * 1.2f);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>The 3D text component.</summary>
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Password
        }

        public class OnChangeEvent : UnityEvent<string> { }

        private string _text = "";

        public ContentType contentType { get; set; }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (_text == value) return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>Redraws the shown text (e.g. masked after contentType changes); nothing is drawn here.</summary>
        public void ForceLabelUpdate() { }
    }
}
