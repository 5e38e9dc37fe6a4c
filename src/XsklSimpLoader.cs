/*
 * Loads a signal file through an Autofac container and exposes its equally sampled float signals
 * by id, printing progress and errors to the console. The constructor builds the container and a
 * lifetime scope. Load must run before any query, since it fills the signal array that every other
 * method reads. Queries go through FindSig, which returns null unless exactly one equally sampled
 * signal has the id, so callers print a message and return an empty array or zero. Dispose
 * releases the scope and then the container.
 */
namespace XsklSimpLoaderLib
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Autofac;
	using SellaRo.Signals;
	using SellaRo.Streams.Xskl;
	using SellaRo.Streams.XsklFile;
	
	public class XsklSimpLoader : IDisposable
	{
		ContainerBuilder builder;
		IContainer container;
		ILifetimeScope scope;
		/// <summary>
		/// Filled by Load from the container's signal collection, and read by every lookup.
		/// </summary>
		ISignal<float>[] signals;
		public XsklSimpLoader()
		{
			builder = new ContainerBuilder();
			builder.RegisterModule(new StreamsModule(1));
			builder.RegisterModule(new SignalsModule<float>(600, double.MaxValue));
			builder.RegisterType<XsklFileRead>();
			container = builder.Build();
			scope = container.BeginLifetimeScope();
		}
		
		public void Dispose()
		{
			// The scope is disposed before the container that created it.
			scope.Dispose();
			container.Dispose();
		}
		
		public void Load(string path)
		{
			var read = container.Resolve<XsklFileRead>();
			
			Console.Write("reading");
			
			var header = path.Load<Header>();
			// The loop only drains the reader, printing one dot per yielded item; where
			// GetDirectoryName gives null, an empty string is passed instead.
			foreach (var _ in read.ReadFile(header, Path.GetDirectoryName(path) ?? ""))
			{
				Console.Write(".");
			}
			Console.WriteLine();
			Console.WriteLine("loaded");
			
			// The collection is read only after the read loop has run to completion.
			signals = container.Resolve<ISigCollection<float>>().Signals.ToArray();
		}
		
		public string[] SigIdList()
		{
			return signals.Select(el => el.Info.Id).ToArray();
		}
		
		public void PrintSigInfo(string id)
		{
			var sig = FindSig(id);
			if (sig == null)
			{
				Console.WriteLine($"Sig '{id}' not found");
				return;
			}
			var info = new
			{
				sig.Info.Id,
				sig.Info.Title,
				sig.Info.SampType,
				sig.Info.Interval,
				sig.Info.StartTime,
				sig.Info.EndTime,
				sig.Info.HasSamples,
				sig.Info.HasPackets,
			};
			Console.WriteLine(info);
		}
		
		public double[] GetSigStartAndInterval(string id)
		{
			var sig = FindSig(id);
			if (sig == null)
			{
				Console.WriteLine($"Sig '{id}' not found");
				return new double[]{};
			}
			return new double[] { sig.Info.StartTime, sig.Info.Interval, };
		}
		
		public int GetEqSampSigPacketNum(string id)
		{
			var sig = FindSig(id);
			if (sig == null)
			{
				Console.WriteLine($"EquallySampled sig '{id}' not found");
				return 0;
			}
			// All packets are enumerated just to count them.
			return sig.IterSig().PacketsIter().Count();
		}
		
		public double[] GetEqSampPacketsStartTime(string id)
		{
			var sig = FindSig(id);
			if (sig == null)
			{
				Console.WriteLine($"EquallySampled sig '{id}' not found");
				return new double[]{};
			}
			// A packet's start time is the time of its first sample.
			return sig.IterSig().PacketsIter().Select(el => el.First().Time).ToArray();
		}
		
		ISignal<float> FindSig(string id)
		{
			// The id match is ordinal and case-sensitive, and signals of other sampling types are
			// skipped even when the id matches, so PrintSigInfo reports them as not found.
			var sigs = signals.Where(el => el.Info.SampType == SamplingType.Equally && el.Info.Id.Equals(id)).ToArray();
			if (sigs.Length > 1)
			{
				Console.WriteLine("EquallySampled many sig names: " + string.Join(", ", sigs.Select(el => el.Info.Id)));
				return null;
			}
			// At this point sigs holds zero or one element, giving null or that signal.
			return sigs.SingleOrDefault();
		}
		
		public float[] GetEqSampSigPacket(string id, int packId)
		{
			var sig = FindSig(id);
			if (sig == null)
			{
				Console.WriteLine($"EquallySampled sig '{id}' not found");
				return new float[]{};
			}
			var packets = sig.IterSig().PacketsIter().ToArray();
			// Valid indexes run from 0 to the packet count minus one; with 3 packets, packId 3 is
			// rejected.
			if (packId < 0 || packId >= packets.Length)
			{
				Console.WriteLine("Wrong pack idx " + new {id, packId});
				return new float[]{};
			}
			return packets[packId].Select(el => el.Value).ToArray();
		}
		
		/// <summary>
		/// Concatenates all packets into one array scaled by mulSig, filling time gaps between
		/// packets with padValue; a given startTime also pads before the first packet.
		/// </summary>
		public double[] GetEqSampSigPadded(string id, double padValue, double? startTime = null, double mulSig = 1.0)
		{
			var sig = FindSig(id);
			if (sig == null)
			{
				Console.WriteLine($"EquallySampled sig '{id}' not found");
				return new double[]{};
			}
			var merge = new List<IEnumerable<double>>();
			foreach (var packet in sig.IterSig().PacketsIter())
			{
				if (startTime != null)
				{
					// Pad count is the time since the reference divided by the interval,
					// rounded. For example, a last sample at 10.0, a next start of 10.5 and
					// an interval of 0.1 give 4 fill values. A zero or negative count
					// adds nothing.
					var pad = (int)Math.Round((packet.First().Time - startTime.Value) / sig.Info.Interval);
					Console.WriteLine(new {pad});
					if (pad > 0)
						merge.Add(Enumerable.Repeat(padValue, pad));
				}
				merge.Add(packet.Select(el => mulSig * el.Value));
				// After each packet the reference moves one interval past that packet's last
				// sample, so later gaps are measured between packets. With a null startTime the
				// first packet gets no leading fill.
				startTime = packet.Last().Time + sig.Info.Interval;
			}
			// The per-packet sequences are lazy, so the scaling by mulSig runs here when they are
			// flattened.
			return merge.SelectMany(el => el).ToArray();
		}
	}
}
