// Stand-in for the maker's SellaRo.Signals, which no registry serves: the members the loader calls.
namespace SellaRo.Signals
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Serialization;
	using Autofac;
	
	public enum SamplingType
	{
		Equally,
		Irregular,
	}
	
	public class SigInfo
	{
		[XmlAttribute] public string Id { get; set; }
		[XmlAttribute] public string Title { get; set; }
		[XmlAttribute] public SamplingType SampType { get; set; }
		[XmlAttribute] public double Interval { get; set; }
		public double StartTime { get; set; }
		public double EndTime { get; set; }
		public bool HasSamples { get; set; }
		public bool HasPackets { get; set; }
	}
	
	public record Sample<T>(double Time, T Value);
	
	public interface ISigIter<T>
	{
		IEnumerable<IEnumerable<Sample<T>>> PacketsIter();
	}
	
	public interface ISignal<T>
	{
		SigInfo Info { get; }
		ISigIter<T> IterSig();
	}
	
	public interface ISigCollection<T>
	{
		IEnumerable<ISignal<T>> Signals { get; }
	}
	
	public class Signal<T>(SigInfo info, double packetTime, double sigTime) : ISignal<T>, ISigIter<T>
	{
		readonly List<List<Sample<T>>> packets = new List<List<Sample<T>>>();
		public SigInfo Info => info;
		
		public ISigIter<T> IterSig()
		{
			return this;
		}
		
		public IEnumerable<IEnumerable<Sample<T>>> PacketsIter()
		{
			return packets;
		}
		
		// Samples come in time order: a gap, or a packet packetTime long, starts a new packet.
		public void Push(double time, T value)
		{
			var packet = packets.LastOrDefault();
			if (packet == null)
				info.StartTime = time;
			else if (time - info.StartTime > sigTime)
				return;
			if (packet == null || time - packet.Last().Time > 1.5 * info.Interval || time - packet[0].Time >= packetTime)
				packets.Add(packet = new List<Sample<T>>());
			packet.Add(new Sample<T>(time, value));
			info.EndTime = time;
			info.HasSamples = true;
			info.HasPackets = info.SampType == SamplingType.Equally;
		}
	}
	
	public class SigCollection<T>(double packetTime, double sigTime) : ISigCollection<T>
	{
		readonly List<Signal<T>> signals = new List<Signal<T>>();
		public IEnumerable<ISignal<T>> Signals => signals;
		
		public Signal<T> Add(SigInfo info)
		{
			signals.Add(new Signal<T>(info, packetTime, sigTime));
			return signals.Last();
		}
	}
	
	public class SignalsModule<T>(double packetTime, double sigTime) : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			builder.Register(c => new SigCollection<T>(packetTime, sigTime)).AsSelf().As<ISigCollection<T>>().InstancePerLifetimeScope();
		}
	}
}
