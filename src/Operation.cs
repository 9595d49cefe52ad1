/*
 * Lists the two edit modes, Update or Insert, that ServiceEditForm is given.
 */
namespace DALTELIX.WSEventing
{
    public enum Operation
    {
        Update,
        Insert
    }
}
