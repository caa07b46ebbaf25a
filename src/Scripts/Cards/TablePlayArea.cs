/*
 * Marks the table area; it has no members of its own.
 */
using UnityEngine;

namespace TarotCardGame.Cards
{
    public class TablePlayArea : MonoBehaviour
    {
    }
}
