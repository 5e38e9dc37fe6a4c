// Stand-in for the maker's SellaRo.Streams.Xskl and SellaRo.Streams.XsklFile, which no registry serves:
// the .xskl header, its module and the reader of its data files.
namespace SellaRo.Streams
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Xml.Serialization;
	using Autofac;
	using SellaRo.Signals;
	
	namespace Xskl
	{
		public class Header
		{
			[XmlElement("Sig")] public Sig[] Sigs { get; set; }
		}
		
		public class Sig : SigInfo
		{
			[XmlAttribute] public string File { get; set; }
		}
		
		public static class HeaderLoad
		{
			public static T Load<T>(this string path)
			{
				using var stream = File.OpenRead(path);
				return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
			}
		}
		
		public class StreamsModule(int stepPackets) : Module
		{
			public int StepPackets => stepPackets;
			
			protected override void Load(ContainerBuilder builder)
			{
				builder.RegisterInstance(this);
			}
		}
	}
	
	namespace XsklFile
	{
		using SellaRo.Streams.Xskl;
		
		public class XsklFileRead(SigCollection<float> sigs, StreamsModule streams)
		{
			// A line is a packet: its start time, then its values, one interval apart.
			public IEnumerable<int> ReadFile(Header header, string dir)
			{
				var lines = 0;
				foreach (var info in header.Sigs)
				{
					var sig = sigs.Add(info);
					foreach (var line in File.ReadLines(Path.Combine(dir, info.File)))
					{
						var values = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(el => double.Parse(el, CultureInfo.InvariantCulture)).ToArray();
						for (var k = 1; k < values.Length; k++)
							sig.Push(values[0] + (k - 1) * info.Interval, (float)values[k]);
						if (++lines % streams.StepPackets == 0)
							yield return lines;
					}
				}
			}
		}
	}
}
