// Stand-in for EZ GUI (Above and Beyond Software's Unity UI library): SpriteText, a text label drawn from a bitmap font.
// Nothing is drawn; the label keeps its text, font, sizes, colour, anchor and shown or hidden state.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
    public enum Anchor_Pos { Upper_Left, Lower_Right }

    public string text = "";
    public TextAsset font;
    public float characterSize = 1f;
    public float characterSpacing = 1f;
    public float lineSpacing = 1.1f;
    public float maxWidth;
    public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
    public Color color = Color.white;
    bool hidden;

    public string Text { get { return text; } set { text = value; } }
    public float CharacterSpacing { get { return characterSpacing; } set { characterSpacing = value; } }

    /// <summary>The material belongs to drawing, which the stand-in does not do; only the font is kept.</summary>
    public void SetFont(TextAsset newFont, Material fontMaterial) { font = newFont; }
    public void SetCharacterSize(float size) { characterSize = size; }
    public void SetLineSpacing(float spacing) { lineSpacing = spacing; }
    public void SetAnchor(Anchor_Pos a) { anchor = a; }
    public void SetColor(Color c) { color = c; }
    public void Hide(bool tf) { hidden = tf; }
    public bool IsHidden() { return hidden; }
}
