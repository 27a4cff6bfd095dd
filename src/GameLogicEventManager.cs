using System;

namespace NordeTix.Logic
{
    /// <summary>
    /// The game's events; a field is null while nothing listens.
    /// </summary>
    public class GameLogicEventManager : JuicyManager<GameLogicEventManager>
    {
        public Action<ProjectileController, ConveyorBeltItem> OnPaintballProjectileToyCollision;

        public Action<ToyController> OnToyEscaped;

        public Action<ToyController> OnToyDestroyed;
    }
}
