/*
 * Marks a field to be drawn as an inspector button that calls the method named MethodName; each
 * instance copies kDefaultButtonWidth (80) when constructed unless ButtonWidth is set.
 */
using UnityEngine;
 
[System.AttributeUsage (System.AttributeTargets.Field, Inherited = true)]
public class InspectorButtonAttribute : PropertyAttribute {
     
    public static float kDefaultButtonWidth = 80;
     
    public readonly string MethodName;
     
    private float _buttonWidth = kDefaultButtonWidth;
     
    public InspectorButtonAttribute (string MethodName) {
        this.MethodName = MethodName;
    }
     
    public float ButtonWidth {
        get { return _buttonWidth; }
        set { _buttonWidth = value; }
    }
}
