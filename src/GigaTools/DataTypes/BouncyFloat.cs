/*
 * A 0-to-1 tween that bounces when it arrives, stepped by Update and read through Value.
 */
using UnityEngine;

namespace GigaTools.DataTypes {
	//a value that travels between two ends and bounces past the end it reaches; with rebound it swings back and forth, each swing ReboundDecay times the last
	public class BouncyFloat {
		public enum Status {
			Left = 0,
			GoingRight,
			Right,
			GoingLeft,
		}
		public Status currentStatus = Status.Left;
		public float Speed, InitialBounceSize, FinalBounceSize, InitialBounceSpeed, FinalBounceSpeed, ReboundDecay;
		public bool rebound;
		/// <summary>
		/// progress runs from 0 to 1; the bounce adds bounce·sin(π·phase), so each swing is one
		/// half sine wave that starts and ends at the endpoint.
		/// </summary>
		public float Value { get { return from + (to - from) * (progress + bounce * Mathf.Sin(Mathf.PI * bouncePhase)); } }
		float from, to, progress, bounce, bouncePhase;
		bool bouncing;

		public BouncyFloat(float from, float to, float speed, float initialBounceSize, float finalBounceSize, float initialBounceSpeed, float finalBounceSpeed, bool rebound) {
			this.from = from;
			this.to = to;
			Speed = speed;
			InitialBounceSize = initialBounceSize;
			FinalBounceSize = finalBounceSize;
			InitialBounceSpeed = initialBounceSpeed;
			FinalBounceSpeed = finalBounceSpeed;
			this.rebound = rebound;
		}

		public void Update(float deltaTime) {
			// Calls made while resting at either end do nothing until Go starts a move.
			if (currentStatus == Status.Left || currentStatus == Status.Right)
				return;
			bool right = currentStatus == Status.GoingRight;
			if (!bouncing) {
				progress += (right ? 1 : -1) * Speed * deltaTime;
				if (right ? progress < 1 : progress > 0)
					return;
				//an infinite speed arrives at once
				progress = right ? 1 : 0;
				bouncing = true;
				bouncePhase = 0;
				// The bounce points away from where the move started: positive past the right end,
				// negative past the left end.
				bounce = (right ? 1 : -1) * (right ? FinalBounceSize : InitialBounceSize);
			}
			bouncePhase += (right ? FinalBounceSpeed : InitialBounceSpeed) * deltaTime;
			if (bouncePhase < 1)
				return;
			bouncePhase = 0;
			// Each swing ends by flipping the sign and shrinking the bounce. With a size of 0.2
			// and a decay of 0.3, it goes 0.2, -0.06, 0.018, then -0.0054, which is below 0.01 and
			// stops. Without rebound, a single swing ends the move.
			bounce *= -ReboundDecay;
			if (rebound && Mathf.Abs(bounce) > 0.01f)
				return;
			bounce = 0;
			bouncing = false;
			currentStatus = right ? Status.Right : Status.Left;
		}

		public void Reset() {
			progress = bounce = bouncePhase = 0;
			bouncing = false;
			currentStatus = Status.Left;
		}

		/// <summary>
		/// Go reverses from whichever end the value rests at; a call made mid-move is ignored.
		/// </summary>
		public void Go() {
			if (currentStatus == Status.Left)
				currentStatus = Status.GoingRight;
			else if (currentStatus == Status.Right)
				currentStatus = Status.GoingLeft;
		}
	}
}
