/*
 * Lists players as int and string pairs and starts one given an int.
 */
using System;
using System.Collections.Generic;

namespace BravoLia.Runner.Commons.Abstractions
{
    public interface IMusicPlayer
    {
        List<Tuple<int, string>> EnumeratePlayers();
        bool StartPlayer(int player);
    }
}
