/*
 * Checks the loader against a small .xskl header that has five signals, two data files and one id
 * used twice, reading what the loader prints through a captured console.
 */
namespace XsklSimpLoaderLib.Tests
{
	using System;
	using System.IO;
	using Xunit;
	
	public class XsklSimpLoaderTests
	{
		readonly StringWriter output = new StringWriter();
		readonly XsklSimpLoader loader = new XsklSimpLoader();
		
		public XsklSimpLoaderTests()
		{
			// xUnit builds a new instance for each test, so every test gets its own temp directory
			// and a freshly loaded file, and the relative names below resolve there.
			Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
			File.WriteAllText("r.xskl", "<Header><Sig Id='ecg' Title='ECG' Interval='1' File='a'/><Sig Id='tenth' Interval='0.1' File='a'/><Sig Id='ev' SampType='Irregular' File='b'/>"
				+ "<Sig Id='two' File='b'/><Sig Id='two' File='b'/></Header>");
			File.WriteAllText("a", "1 1.5 2\n4 3\n");
			File.WriteAllText("b", "0 5\n");
			Console.SetOut(output);
			loader.Load("r.xskl");
		}
		
		[Fact]
		public void Load()
		{
			// The five signals cover seven data lines in all: two each from a for ecg and tenth,
			// and one each from b for the other three.
			Assert.StartsWith("reading......." + Environment.NewLine + "loaded", output.ToString());
			Assert.Equal(new[] { "ecg", "tenth", "ev", "two", "two" }, loader.SigIdList());
		}
		
		[Fact]
		public void PrintSigInfo()
		{
			loader.PrintSigInfo("ecg");
			Assert.Contains("{ Id = ecg, Title = ECG, SampType = Equally, Interval = 1, StartTime = 1, EndTime = 4, HasSamples = True, HasPackets = True }", output.ToString());
		}
		
		[Fact]
		public void GapSplitsPackets()
		{
			// With interval 1, the samples fall at 1, 2 and 4, and the step from 2 to 4 is more
			// than 1.5 intervals, so the packets start at 1 and 4.
			Assert.Equal(new double[] { 1, 1 }, loader.GetSigStartAndInterval("ecg"));
			Assert.Equal(2, loader.GetEqSampSigPacketNum("ecg"));
			Assert.Equal(new double[] { 1, 4 }, loader.GetEqSampPacketsStartTime("ecg"));
		}
		
		[Fact]
		public void GetEqSampSigPacket()
		{
			Assert.Equal(new[] { 3f }, loader.GetEqSampSigPacket("ecg", 1));
			Assert.Empty(loader.GetEqSampSigPacket("ecg", 2));
			Assert.Contains("Wrong pack idx { id = ecg, packId = 2 }", output.ToString());
		}
		
		[Fact]
		public void GetEqSampSigPadded()
		{
			// The missing sample at time 3 between the two packets comes out as 0.
			Assert.Equal(new double[] { 1.5, 2, 0, 3 }, loader.GetEqSampSigPadded("ecg", 0));
			Assert.Equal(new double[] { 9, 3, 4, 9, 6 }, loader.GetEqSampSigPadded("ecg", 9, 0, 2));
			// tenth spans 1 to 4 in steps of 0.1, so (4 - 1) / 0.1 + 1 = 31 values.
			Assert.Equal(31, loader.GetEqSampSigPadded("tenth", 0).Length);
		}
		
		[Fact]
		public void BadIdsAreNotFound()
		{
			Assert.Equal(0, loader.GetEqSampSigPacketNum("x"));
			// ev is irregularly sampled, so it gives no start and interval; two cannot be resolved
			// because its id appears twice.
			Assert.Empty(loader.GetSigStartAndInterval("ev"));
			Assert.Empty(loader.GetEqSampSigPadded("two", 0));
			Assert.Contains("many sig names: two, two" + Environment.NewLine + "EquallySampled sig 'two' not found", output.ToString());
		}
		
		[Fact]
		public void LoadAfterDisposeThrows()
		{
			loader.Dispose();
			Assert.Throws<ObjectDisposedException>(() => loader.Load("r.xskl"));
		}
	}
}
