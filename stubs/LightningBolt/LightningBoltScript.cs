// Stand-in for DigitalRuby's LightningBolt asset script: a component holding the members the game calls
// (a bolt drawn between two objects; nothing is drawn here). Also the empty namespaces the game imports
// from Spine and MasterAudio, of which it uses nothing.
using UnityEngine;

namespace DigitalRuby.LightningBolt
{
    public class LightningBoltScript : MonoBehaviour
    {
        public GameObject StartObject;
        public GameObject EndObject;
        public bool ManualMode;
        /// <summary>Whether the bolt shows (set by Trigger, cleared by Stop).</summary>
        [System.NonSerialized] public bool Showing;
        public void Trigger() { Showing = true; }
        public void Stop() { Showing = false; }
    }
}

namespace Spine.Unity { internal static class Namespace { } }
namespace DarkTonic.MasterAudio { internal static class Namespace { } }
