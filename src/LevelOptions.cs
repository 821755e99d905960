/*
 * Shows a level-selection view. At display time it restarts each cloud animation at its own stored
 * offset, hides the carts the current player does not own and switches the place buttons on. Other
 * callers can switch the buttons off or on through the shared state setter.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

using Trader;

namespace VelroNor
{
    public class LevelOptions : MonoBehaviour
    {
        /// <summary>
        /// Reads four id arrays and then the float array in a fixed sequence, so this order must
        /// match the serialized stream.
        /// </summary>
        public LevelOptions(PSSBinaryReader reader) : base (reader)
        {
            int[] arr = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects(ref clouds, ref arr);
            arr = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects(ref carts, ref arr);
            arr = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects(ref places, ref arr);
            arr = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects(ref placesIcons, ref arr);
            times = reader.ReadFloatArray();
        }

        public override void AwakeFromLoad()
        {
            base.AwakeFromLoad();
        }
        
        public float[] times;
        public GameObject[] clouds;
        public GameObject[] carts;
        
        public Button[] places;
        public GameObject[] placesIcons;
        
        public void Show()
        {
            gameObject.SetActiveRecursively(true);
            
            for (int i = 0; i < clouds.Length; i++)
            {
                clouds[i].animation.Play();
                // Cloud i starts at times[i], so times needs at least as many entries as clouds.
                clouds[i].animation[clouds[i].animation.clip.name].time = times[i];
            }
            
            // Carts from the owned count upward are hidden; with 2 carts and 4 slots, indexes 2
            // and 3 are switched off.
            for (int i = TraderManager.Instance.CurrentPlayer.Carts; i < carts.Length; i++)
            {
                carts[i].SetActiveRecursively(false);
            }

            SetButtonsState(true);
        }

        public void DisableButtons()
        {
            SetButtonsState(false);
        }
        
        /// <summary>
        /// A null array or null entries are tolerated, so missing place buttons are skipped.
        /// </summary>
        public void SetButtonsState(bool state)
        {
            if (places == null)
                return;

            for (int i = 0; i < places.Length; i++)
            {
                if(places[i] != null)
                    places[i].enabled = state;
            }
        }
    }
}
