// Stand-in for 2D Toolkit (tk2d): sprites, text meshes and UI items without rendering or touch input.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    public string spriteName;
    public Vector3 scale = Vector3.one;
    public Color color = Color.white;

    /// <summary>
    /// Only stores the name; a real tk2d sprite looks the name up in its sprite collection and
    /// rebuilds its mesh.
    /// </summary>
    public void SetSprite(string name) { spriteName = name; }
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text;

    public void Commit() { } // no mesh to rebuild
}

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName;

    // A touch on the item: ignored when it is hidden, disabled or its collider is off.
    public void SimulateClick()
    {
        if (!gameObject.activeInHierarchy || !enabled) return;
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null && !box.enabled) return;
        tk2dUIToggleButton toggle = GetComponent<tk2dUIToggleButton>();
        if (toggle != null) toggle.Toggle();
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
            sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this);
    }
}

public class tk2dUIToggleButton : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnToggleMethodName;
    [SerializeField] bool isOn;

    public bool IsOn { get { return isOn; } set { isOn = value; } }

    internal void Toggle()
    {
        isOn = !isOn;
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnToggleMethodName))
            sendMessageTarget.SendMessage(SendMessageOnToggleMethodName, this);
    }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public GameObject contentContainer;
    public float ContentLength;
    public float VisibleAreaLength;
    public GameObject SendMessageTarget;
    public string SendMessageOnScrollMethodName = "OnScroll";
    float value;

    public float Value
    {
        get { return value; }
        set
        {
            this.value = Mathf.Clamp01(value);
            Vector3 p = contentContainer.transform.localPosition;
            p.y = -this.value * (ContentLength - VisibleAreaLength);
            contentContainer.transform.localPosition = p;
            if (SendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnScrollMethodName))
                SendMessageTarget.SendMessage(SendMessageOnScrollMethodName, this);
        }
    }
}
