/*
 * Slot transforms, by hand position, whose local positions hand cards move to.
 */
using UnityEngine;

namespace TarotCardGame.Cards
{
    public class HandSlots : MonoBehaviour
    {
        public Transform[] Children;
    }
}
