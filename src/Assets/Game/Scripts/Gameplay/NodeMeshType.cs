/*
 * Enumerates the mesh variants a node can use, zero meaning none.
 */
namespace Assets.Game.Scripts.Gameplay
{
    public enum NodeMeshType
    {
        None = 0,
        Small = 1,
        Beehive = 2
    }
}
