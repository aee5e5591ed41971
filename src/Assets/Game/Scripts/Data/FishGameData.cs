/*
 * Declares an empty data class, used as the first type argument of the slime loader's game base
 * class.
 */
namespace Assets.Game.Scripts.Data
{
    using Assets.Game.Scripts.Logic;
    using Newtonsoft.Json;

    public class FishGameData
    {
    }
}
