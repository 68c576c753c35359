using UnityEngine;

namespace SELSALIO.Game
{
    namespace Slots
    {
        /// <summary>
        /// Plain data holder for a symbol id and its position.
        /// </summary>
        public class Symbol : MonoBehaviour
        {
            public int id;
            public int position;

            // Use this for initialization

            void Start()
            {

            }
	
            // Update is called once per frame

            void Update()
            {

            }
        }
    }
}
