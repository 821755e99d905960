/*
 * Shows queued score changes one at a time as an animated label, with a coin placed to its right.
 * The constructor resolves the coin and text from two ids in the reader, hides the object and
 * makes its animation play once. PutDelta queues a value, and each UpdateEmitter call starts the
 * next one only when no animation is playing.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
namespace VelroNor
{
	public class ScoreEmitter : MonoBehaviour
	{	
		private GameObject coin;
		private SpriteText text;
		
		private List<int> deltas = new List<int>();
		
		private string s;
		
		public ScoreEmitter(PSSBinaryReader reader) : base(reader)
		{
			coin = ObjectManager.Instance.GetObject<GameObject>(reader.ReadInt32());
			text = ObjectManager.Instance.GetObject<SpriteText>(reader.ReadInt32());
			
			gameObject.SetActiveRecursively(false);
			gameObject.animation.wrapMode = WrapMode.Once;
		}
		
		private void EmitScore(int score)
		{
			gameObject.SetActiveRecursively(false);
			gameObject.animation.Rewind();
			
			// Positive values get a plus sign and negatives keep their minus, so 5 shows "+5", -3
			// shows "-3" and 0 shows "0".
			s = score.ToString();
			if(score > 0)
			{
				s = "+" + s;
			}
			text.Text = s;
			
			// The coin sits just right of the centered text: a text width of 20 puts it at X = 11.
			coin.localPosition.X = (text.TotalWidth / 2.0f + 1.0f);
			
			gameObject.SetActiveRecursively(true);
			gameObject.animation.Play();
		}
		
		public void UpdateEmitter()
		{
			if(gameObject.animation.isPlaying || deltas.Count == 0)
			{
				return;	
			}
			
			EmitScore(deltas[0]);
			deltas.Remove(deltas[0]);
		}
		
		public void PutDelta(int delta)
		{
			deltas.Add(delta);
		}
	}
}
