/*
 * Conveyor belt item that adds no members or behaviour of its own.
 */
namespace NordeTix
{
    public class DummyToyController : ConveyorBeltItem
    {
        
    }
}
