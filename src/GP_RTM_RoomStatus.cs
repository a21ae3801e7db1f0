public enum GP_RTM_RoomStatus
{
    /// <summary>
    /// Mixes a variant marker at -1 with room statuses 0 to 3.
    /// </summary>
    ROOM_VARIANT_DEFAULT = -1, // The default variant.

    ROOM_STATUS_INVITING = 0, // The room is currently being set up (the invitation has been sent).
    ROOM_STATUS_AUTO_MATCHING = 1, // The room is currently being auto - matched.
    ROOM_STATUS_CONNECTING = 2, // The room is currently connecting.
    ROOM_STATUS_ACTIVE = 3, // The room is currently active.
}
