/*
 * Holds the minus, center and plus text meshes of a log strip entry.
 */
using UnityEngine;

public class WorldLogStripEntryReferencer : MonoBehaviour
{
    public TextMesh entry_minus_textMesh;
    public TextMesh entry_center_textMesh;
    public TextMesh entry_plus_textMesh;
}
