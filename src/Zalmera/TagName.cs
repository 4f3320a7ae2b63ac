namespace Zalmera
{
    // The kind of slot a Container is; CharHand is another name of the left hand.
    public enum TagName
    {
        None,
        Untagged,
        CharHandL,
        CharHand = CharHandL,
        CharHandR,
        CharGlasses,
        CharHat,
        CharMouth,
        CharAccesory,
        Plate,
        Cabinet,
        Locker,
        GlassWithDrinks,
        ShelfItem,
        PhoneContainer,
        Grill,
        MicrowaveSocket,
        TrashCan,
        SittingArea,
        SleepingArea
    }
}
