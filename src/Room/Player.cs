/*
 * Holds one seat's mutable state in a room: its profile, kiss chance, seat position, current
 * answer and kick flag. PlayerReadOnly exposes that state without setters, and each of its getters
 * reads the wrapped Player's field on every call, so the view always reflects later changes made
 * through the mutating methods.
 */
using Kiss.Player;
using Kiss.Utils;
using System;

namespace Kiss.Room
{
    [Serializable]
    public class Player : ReadOnlyProvider<PlayerReadOnly>
    {
        public Profile profile;
        public float chance;
        public int position;
        public PlayerAnswer answer;
        public bool kicked;

        public Player(Profile profile, int position)
        {
            this.profile = profile;
            this.position = position;
            // 1.0 is the neutral chance that ResetChance also restores.
            chance = 1.0f;
            answer = PlayerAnswer.Nothing;
        }

		public void IncrementChance(float coeficient)
		{
			// Replaces rather than accumulates: a coefficient of 0.5 gives 1.5, and a second call
			// with 0.5 still gives 1.5, not 2.0.
			chance = 1.0F + coeficient;
		}

		public void ResetChance()
		{
			chance = 1.0F;
		}

        public void OnAnswered(PlayerAnswer answer)
        {
            this.answer = answer;
        }

        public void ResetAnswer()
        {
            answer = PlayerAnswer.Nothing;
        }

        public void Kick()
        {
            kicked = true;
        }

        public void KickSave()
        {
            kicked = false;
        }

        public void DeactivateFreeGift()
        {
            profile.canReceiveFreeNewbieGift = false;
        }
    }

    public class PlayerReadOnly : ReadOnlyBase<Player>
    {
        public Kiss.Player.ProfileReadOnly profile
        {
            get
            {
                // A player without a profile yields a null view instead of throwing.
                return _object.profile == null ? null : _object.profile.readOnly;
            }
        }

        public float chance
        {
            get
            {
                return _object.chance;
            }
        }

        public int position
        {
            get
            {
                return _object.position;
            }
        }

        public PlayerAnswer answer
        {
            get
            {
                return _object.answer;
            }
        }

        public bool kicked
        {
            get
            {
                return _object.kicked;
            }
        }

        public bool isValid
        {
            get
            {
                // Check this before reading the other properties, since they all dereference
                // _object.
                return _object != null;
            }
        }
    }
}
