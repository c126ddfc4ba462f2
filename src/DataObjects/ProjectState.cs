/*
 * Three project sync states: in sync, out of sync, not found.
 */
namespace Chameleon.DataObjects;

public enum ProjectState
{
    IN_SYNC, OUT_OF_SYNC, NOT_FOUND
}
