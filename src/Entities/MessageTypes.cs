/*
 * Lists message types as a lazily evaluated sequence of 59 values in a fixed order. Each
 * enumeration starts again from Move, and no state is shared between runs. Only the values yielded
 * here are seen by callers, so adding a MessageType member does not include it until a matching
 * yield is added.
 */
using System.Collections.Generic;

namespace ParticleManLibrary.Entities
{
    public class MessageTypes
    {
        /// <summary>
        /// The iterator body runs only as the result is enumerated, and callers see values in the
        /// order of these yield statements.
        /// </summary>
        public static IEnumerable<MessageType> GetAllValues()
        {
            // Movement, position and collision types come first, followed by Show and Hide.
            yield return MessageType.Move;
            yield return MessageType.Moved;
            yield return MessageType.Jump;
            yield return MessageType.PositionChanged;
            yield return MessageType.Kill;
            yield return MessageType.Countdown;
            yield return MessageType.DirectionXChanged;
            yield return MessageType.DirectionYChanged;
            yield return MessageType.Collision;
            yield return MessageType.Show;
            yield return MessageType.Hide;
            // The types whose names begin with Player are yielded together here.
            yield return MessageType.PlayerPositionChanged;
            yield return MessageType.AdjustPlayerPosition;
            yield return MessageType.PlayerSize;
            yield return MessageType.PlayerFrozen;
            yield return MessageType.PlayerStop;
            yield return MessageType.PlayerMove;
            yield return MessageType.PlayerUpgrade;
            yield return MessageType.PlayerBoost;
            yield return MessageType.PlayerBoostSingle;
            yield return MessageType.PlayerTalking;
            // Pellet, teleport, particle and boss collision types follow the player group.
            yield return MessageType.Pellet;
            yield return MessageType.TeleportBegin;
            yield return MessageType.TeleportEnd;
            yield return MessageType.Paralyzed;
            yield return MessageType.Rumble;
            yield return MessageType.Particle;
            yield return MessageType.BossCollision;
            yield return MessageType.BossCollisionFinal;
            yield return MessageType.ParticlesMerging;
            yield return MessageType.ParticlesMerged;
            yield return MessageType.Event;
            // Points and lives come in request, response and set forms, so each value is queried
            // and assigned through separate types.
            yield return MessageType.Points;
            yield return MessageType.PointsRequest;
            yield return MessageType.PointsResponse;
            yield return MessageType.SetPoints;
            yield return MessageType.EnableScoring;
            yield return MessageType.SubtractLife;
            yield return MessageType.ExtraLife;
            yield return MessageType.LivesRequest;
            yield return MessageType.LivesResponse;
            yield return MessageType.SetLives;
            yield return MessageType.TimeTick;
            yield return MessageType.CheckHighScore;
            // Name entry and continue types come before the screen-change types.
            yield return MessageType.NameEntryEnabled;
            yield return MessageType.NameEntryMove;
            yield return MessageType.NameEntrySelect;
            yield return MessageType.ContinueGo;
            yield return MessageType.ContinueCheck;
            yield return MessageType.ContinueSet;
            // The screen, effect, debug, pause, exit and restart types close the sequence, ending
            // with ClearEffects.
            yield return MessageType.SameScreen;
            yield return MessageType.NextScreen;
            yield return MessageType.GoToScreen;
            yield return MessageType.EffectParam;
            yield return MessageType.DebugMessage;
            yield return MessageType.Pause;
            yield return MessageType.ExitGame;
            yield return MessageType.RestartGame;
            yield return MessageType.ClearEffects;
        }
    }
}
