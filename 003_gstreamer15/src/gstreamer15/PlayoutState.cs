/*
 * Declares the application-level and per-item playout state enumerations; only their member names
 * are defined here, with no transitions or logic.
 */
namespace gstreamer15
{
    internal enum PlayoutAppState
    {
        PLAYOUT_APP_STATE_READY,
        PLAYOUT_APP_STATE_PLAYING,
        PLAYOUT_APP_STATE_EOS
    };

    internal enum PlayoutItemState
    {
        PLAYOUT_ITEM_STATE_NEW,
        PLAYOUT_ITEM_STATE_PREPARED,
        PLAYOUT_ITEM_STATE_ACTIVATED,
        PLAYOUT_ITEM_STATE_FIRST_VBUFFER,
        PLAYOUT_ITEM_STATE_AGGREGATING,
        PLAYOUT_ITEM_STATE_EOS
    };
}
