using System;
using System.Collections.Generic;

namespace Mibevex.AudioIn.Filters.SkypeFx
{
    /// <summary>
    /// An EffectChain contains an ordered list of effects that should be applied to
    /// an input stream
    /// </summary>
    public class EffectChain : IEnumerable<Effect>
    {
        /// <summary>
        /// Public list, so code can change it directly without going through the methods below.
        /// List order is the order in which effects are applied.
        /// </summary>
        public List<Effect> effects;

        public EffectChain()
        {
            effects = new List<Effect>();
        }

        /// <summary>
        /// Adds an effect to the end of the EffectChain
        /// </summary>
        /// <param name="effect">The effect to add</param>
        public void Add(Effect effect)
        {
            effects.Add(effect);
        }

        /// <summary>
        /// Moves an effect one position towards the beginning of the chain
        /// </summary>
        /// <param name="effect">the effect to move</param>
        /// <returns>true if the effect was moved, otherwise false</returns>
        public bool MoveUp(Effect effect)
        {
            // IndexOf finds the first match. If an effect was added twice, only that first
            // occurrence moves.
            int index = effects.IndexOf(effect);
            // An effect not in the chain throws. false means it was already first.
            if (index == -1) throw new ArgumentException("The specified effect is not part of this effect chain");
            if (index > 0)
            {
                effects.RemoveAt(index);
                effects.Insert(index - 1, effect);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves an effect one position towards the end of the chain
        /// </summary>
        /// <param name="effect">the effect to move</param>
        /// <returns>true if the effect was moved, otherwise false</returns>
        public bool MoveDown(Effect effect)
        {
            int index = effects.IndexOf(effect);
            if (index == -1) throw new ArgumentException("The specified effect is not part of this effect chain");
            // false when the effect is already last.
            if (index < this.Count - 1)
            {
                // Removing and then reinserting at index + 1 swaps it with its later neighbour.
                effects.RemoveAt(index);
                effects.Insert(index + 1, effect);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes all effects from the chain
        /// </summary>
        public void Clear()
        {
            effects.Clear();
        }

        /// <summary>
        /// Whether the chain contains a specified effect
        /// </summary>
        /// <param name="item">The effect to search for</param>
        /// <returns>true if it is found</returns>
        public bool Contains(Effect item)
        {
            return effects.Contains(item);
        }

        /// <summary>
        /// The number of effects in the chain
        /// </summary>
        public int Count
        {
            get { return effects.Count; }
        }

        /// <summary>
        /// Removes a specified effect
        /// </summary>
        /// <param name="effect">the effect to remove</param>
        /// <returns>true if it was removed</returns>
        public bool Remove(Effect effect)
        {
            // Removes only the first occurrence. false when the effect is absent.
            return effects.Remove(effect);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the effects
        /// </summary>
        /// <returns>An enumerable effect</returns>
        public IEnumerator<Effect> GetEnumerator()
        {
            // Changing the chain while enumerating makes the List enumerator throw
            // InvalidOperationException.
            return effects.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the effects
        /// </summary>
        /// <returns>An enumerable effect</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return effects.GetEnumerator();
        }
    }
}
