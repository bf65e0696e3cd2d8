/*
 * Reveals text on a label step by step. SetText resets the progress and schedules the first step.
 * Update then reveals one character, or one whole bracketed tag, after each interval until the
 * end, and a zero m_nextTypingTime marks it idle. Skip shows the rest at once. Skip and
 * IsFinishTyping need SetText to have run first.
 */
using UnityEngine;

public class TypingText : MonoBehaviour {
  [SerializeField]
  private UILabel m_uiLabel;

  [SerializeField]
  private exSpriteFont m_exSpriteFont = null;

  [SerializeField]
  private float m_typingInterval = 0.01f;

  private float m_nextTypingTime;

  private string m_currentText;

  private int m_currentTextLength;

  public void SetText(string text) {
    // Literal backslash-n pairs become real line breaks.
    this.m_currentText       = text.Replace("\\n", System.Environment.NewLine);
    this.m_currentTextLength = 0;

    this.m_nextTypingTime = Time.time + m_typingInterval;

    this.SetUIText (string.Empty);
  }

  private void SetUIText(string text) {
    if (this.m_uiLabel != null) {
      this.m_uiLabel.text = text;
    }

    if (this.m_exSpriteFont != null) {
      this.m_exSpriteFont.text = text;
    }
  }

  public void Skip() {
    this.m_currentTextLength = this.m_currentText.Length;
    this.SetUIText(this.m_currentText.Substring(0, this.m_currentTextLength));
  }

  public bool IsFinishTyping() {
    return this.m_currentTextLength >= this.m_currentText.Length;
  }

  void Update() {
    if (this.m_nextTypingTime != 0 && this.m_nextTypingTime < Time.time) {
      if (this.m_currentTextLength < this.m_currentText.Length) {
        // A bracketed tag is revealed in one step, so with [b]Hi the label shows [b], then [b]H.
        // Without a closing ], the rest of the text is shown.
        if (this.m_currentText[this.m_currentTextLength] == '[') {
          while (this.m_currentTextLength < this.m_currentText.Length) {
            if (this.m_currentText[this.m_currentTextLength] == ']') {
              this.m_currentTextLength++;
              break;
            }
            this.m_currentTextLength++;
          }
        } else {
          this.m_currentTextLength++;
        }
        this.SetUIText(this.m_currentText.Substring(0, this.m_currentTextLength));
      }

      if (this.m_currentTextLength >= this.m_currentText.Length) {
        this.m_nextTypingTime = 0;
        
      } else {
        // At most one step runs per frame, so a short interval is capped by the frame rate.
        this.m_nextTypingTime = Time.time + this.m_typingInterval;
      }
    }
  }
}
