/*
 * Appends rich-text lines to a child Text component; Instance searches the scene each time it is
 * read.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalLog : MonoBehaviour {
    private Text text;

    public static GlobalLog Instance => FindObjectOfType<GlobalLog>();
    
    /// <summary>
    /// The Log overloads write to text, which stays unset until Start has run.
    /// </summary>
    private void Start() {
        text = GetComponentInChildren<Text>();
    }

    public void Log(string message) {
        
    }

    public void Log(string message, Color color) {
        text.text += "<color=" + color.GetHashCode() + ">" + message + "</color>\n";
    }
    
    public void Log(string message, string color, int size = 10) {
        // size goes into the size tag and color is inserted as given, e.g. a name or hex string.
        text.text += "<size=" + size + "><color=" + color + ">" + message + "</color></size>\n";
    }

    private void Update () {}
}
