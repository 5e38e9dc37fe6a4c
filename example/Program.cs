/*
 * Loads the .xskl file named by the first argument, then for each signal prints its info, start
 * and interval, packet count, packet start times, first packet and first padded series.
 */
namespace XsklSimpLoaderExample
{
	using System;
	using XsklSimpLoaderLib;
	
	static class Program
	{
		static void Main(string[] args)
		{
			using var loader = new XsklSimpLoader();
			loader.Load(args[0]);
			foreach (var id in loader.SigIdList())
			{
				loader.PrintSigInfo(id);
				Console.WriteLine(string.Join(" ", loader.GetSigStartAndInterval(id)));
				Console.WriteLine(loader.GetEqSampSigPacketNum(id));
				Console.WriteLine(string.Join(" ", loader.GetEqSampPacketsStartTime(id)));
				Console.WriteLine(string.Join(" ", loader.GetEqSampSigPacket(id, 0)));
				Console.WriteLine(string.Join(" ", loader.GetEqSampSigPadded(id, 0)));
			}
		}
	}
}
