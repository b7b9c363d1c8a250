/*
 * Returns the current Unix time in whole seconds plus a debug offset stored in the team document.
 * DebugTimeTravel adds to that offset, shifting every later Get.
 */
using System;
using Newtonsoft.Json.Linq;

public class ServerTime
{
	public static void Init() {}

	public static long Get() {
		return (long)( DateTime.UtcNow - new DateTime( 1970, 1, 1 ) ).TotalSeconds + Utils.JSONGet( BoardLogic.TeamDoc, "debug_time_offset", 0 );
	}

    public static void DebugTimeTravel(int seconds)
    {
        int timeOffset = Utils.JSONGet(BoardLogic.TeamDoc, "debug_time_offset", 0);
        timeOffset += seconds;
        BoardLogic.TeamDoc[ "debug_time_offset" ] = timeOffset;
    }
}
