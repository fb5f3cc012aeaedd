// Stand-in for the Spriter2UnityDX plug-in's EntityRenderer: a component holding the members the game
// calls (it tints and sorts a Spriter character's sprites; nothing is drawn here).
using UnityEngine;

namespace Spriter2UnityDX
{
    public class EntityRenderer : MonoBehaviour
    {
        [SerializeField] private Color color = Color.white;
        [SerializeField] private Material material;
        [SerializeField] private int sortingLayerID;
        [SerializeField] private int sortingOrder;
        [SerializeField] private string sortingLayerName = "Default";
        /// <summary>
        /// Setters only store the value here; the plug-in applies it to its sprite renderers.
        /// </summary>
        public Color Color { get { return color; } set { color = value; } }
        public Material Material { get { return material; } set { material = value; } }
        public int SortingLayerID { get { return sortingLayerID; } set { sortingLayerID = value; } }
        public int SortingOrder { get { return sortingOrder; } set { sortingOrder = value; } }
        public string SortingLayerName { get { return sortingLayerName; } set { sortingLayerName = value; } }
    }
}
