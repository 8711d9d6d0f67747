// Stand-in for the Unity engine's UI: plain in-memory widgets, nothing drawn.
namespace UnityEngine.UI;

public class Text : Behaviour {
    public string text = "";
}

public class Image : Behaviour {
}

public class Toggle : Behaviour {
    public bool isOn;
}

public class Button : Behaviour {
    public UnityEvent onClick = new UnityEvent();
}
