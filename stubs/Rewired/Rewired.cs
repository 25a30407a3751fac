// Stand-in for the Rewired input plug-in: no device is connected, no button is ever pressed, axes are 0.
// Each player has one keyboard map, empty at start (the game's bindings live in its scene's input manager, not here):
// a key bound in it (what the key-binding window would do) is what GetFirstButtonMapWithAction finds.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2, Custom = 20 }

    public static partial class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();

        public partial class PlayerHelper
        {
            readonly List<Player> all = new List<Player>();
            public Player GetPlayer(int playerId) { while (all.Count <= playerId) all.Add(new Player()); return all[playerId]; }
        }
    }

    public partial class ActionElementMap
    {
        public int actionId { get; set; }
        public KeyCode keyCode { get; set; }
    }

    public partial class ControllerMap
    {
        public readonly List<ActionElementMap> buttonMaps = new List<ActionElementMap>();
        public ActionElementMap GetFirstButtonMapWithAction(int actionId) => buttonMaps.Find(m => m.actionId == actionId);
    }

    public partial class Player
    {
        public ControllerHelper controllers { get; } = new ControllerHelper();
        public bool GetButton(string action) => false;
        public bool GetButtonDown(string action) => false;
        public bool GetButtonUp(string action) => false;
        public bool GetButtonDoublePressDown(string action) => false;
        public bool GetNegativeButtonUp(string action) => false;
        public bool GetNegativeButtonDoublePressDown(string action) => false;
        public float GetAxis(string action) => 0f;
        public float GetAxisRaw(string action) => 0f;

        public partial class ControllerHelper
        {
            public MapHelper maps { get; } = new MapHelper();
        }

        public partial class MapHelper
        {
            readonly ControllerMap keyboard = new ControllerMap();
            public ControllerMap GetFirstMapInCategory(ControllerType controllerType, int controllerId, int categoryId) => controllerType == ControllerType.Keyboard ? keyboard : null;
        }
    }

    public interface IControllerTemplate { }
    public interface IControllerTemplateAxis { }
}

namespace Rewired.UI.ControlMapper
{
    // the key-binding window; with no device it only opens and closes
    public partial class ControlMapper : MonoBehaviour
    {
        public bool isOpen { get; private set; }
        public void Open() { isOpen = true; }
        public void Close(bool save) { isOpen = false; }
    }
}
