// Stand-in for the UnbiasedTime plug-in: the machine's clock.
using System;

public class UnbiasedTime
{
    public static UnbiasedTime Instance = new UnbiasedTime();
    public DateTime Now() => DateTime.Now;
}
