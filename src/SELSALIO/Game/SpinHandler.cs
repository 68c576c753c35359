/*
 * Forwards UI button callbacks to the game: spin, stop, and press-and-hold autoplay. Holding the
 * button for at least 0.6 seconds turns autoplay on, because onPointerDown schedules autoplaySet
 * and onPointerUp cancels every pending Invoke on this behaviour.
 */
using UnityEngine;

namespace SELSALIO.Game
{
    namespace Slots
    {
        public class SpinHandler : MonoBehaviour
        {
            // Use this for initialization

            void Start()
            {

            }

            // Update is called once per frame

            void Update()
            {

            }

            // Callback Методы

            public void onSpin()
            {
                game.spin();
            }

            public void onSpinStop()
            {
                game.spinStop();
            }

            public void onPointerDown()
            {
                UnityEngine.Debug.Log("SpinHandler.onPointerDown");
                // Invoke finds the method by this name string, so renaming autoplaySet without
                // updating the string stops the hold from working.
                Invoke("autoplaySet", 0.6f);
            }

            protected void autoplaySet()
            {
                game.autoplaySet(true);
            }

            public void onPointerUp()
            {
                UnityEngine.Debug.Log("SpinHandler.onPointerUp");
                CancelInvoke();
            }

            public void autoplayOff()
            {
                game.autoplaySet(false);
            }

        }
    }
}
