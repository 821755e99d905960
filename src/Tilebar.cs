/*
 * Fills the tile bar texts from the trader manager: index 0 holds the day, 1 the town name, 2 the
 * cash and 3 an achievement name. Finished achievements are announced one at a time with an
 * animated sprite that stays hidden after load.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace VelroNor
{
    public class Tilebar : MonoBehaviour
    {
        public SpriteText[] texts;
        public Sprite achievement;

        public Tilebar( PSSBinaryReader reader )
            : base( reader )
        {
            int[] indicies = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects<SpriteText>( ref texts, ref indicies );
            achievement = ObjectManager.Instance.GetObject<Sprite>( reader.ReadInt32() );
        }
        public override void AwakeFromLoad()
        {
            base.AwakeFromLoad();
            achievement.parent.SetActiveRecursively( false );
        }
        public void Setup( int day, string townName, int money )
        {
            // The day is inserted into the localized format string.
            texts[ 0 ].Text = string.Format( Localization.current[ "M_Day:X" ], day );
            texts[ 1 ].Text = townName;
            UpdateCash( money );
        }
        public void UpdateCash( int cash )
        {
            texts[ 2 ].Text = cash.ToString();
        }

        public void UpdateGUI()
        {
            Setup( Trader.TraderManager.Instance.CurrentPlayer.Day, Trader.TraderManager.Instance.CurrentPlace.Name,
Trader.TraderManager.Instance.CurrentPlayer.Cash );            
        }
        public void OnLeave()
        {

        }
        public void Update()
        {
            // Waits while the bar is inactive or an earlier announcement is still playing.
            // Otherwise it takes one finished achievement ID, shows frame achi_{id} with that
            // achievement's name, plays the animation and marks the ID as shown.
            if( !gameObject.active || achievement.parent.animation.isPlaying ) return;
            if( !PlayerPrefs.hasAchievement ) return;
            int id = PlayerPrefs.GetFinishedAchievementID();
            achievement.ChangeFrame3( string.Format( "achi_{0}", id ) );
            texts[ 3 ].Text = Trader.TraderGlobals.Instance.achievments[ id ];
            achievement.parent.SetActiveRecursively( true );
            achievement.parent.animation.Play();
            PlayerPrefs.SetAchShown( id );
        }
    }
}
