namespace Zalmera
{
    // The places of the station that ScreenManager shows.
    public class Scene
    {
        public enum Type
        {
            Exterior,
            ControlRoom,
            Garage,
            Helipad,
            Mission
        }
    }
}
