// Stand-in for the digitizer driver's IVI-COM interop assembly, which is not available here.
// It only simulates the instrument: each channel gives a sine scaled to its range, and the
// measurements are computed from those simulated samples.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Agilent.AgL453x.Interop
{
  public enum AgL453xCouplingEnum { AgL453xCouplingAc }
  public enum AgL453xChannelFilterEnum { AgL453xChannelFilter200mhz }
  public enum AgL453xStatusRegisterEnum { AgL453xStatusRegisterStatus }
  public enum AgL453xStatusSubRegisterEnum { AgL453xStatusSubRegisterQ }
  public enum AgL453xMeasurementListInstallVoltMeasurementEnum
  {
    AgL453xMeasurementListInstallVoltMeasurementVmax,
    AgL453xMeasurementListInstallVoltMeasurementVmin,
    AgL453xMeasurementListInstallVoltMeasurementVpp
  }

  public struct AgL453xVerboseResults
  {
    public double Result, Ax, Ay, Bx, By;
    public int Rcode;
  }

  public class AgL453xClass : AgL453x
  {
  }

  /// <summary>
  /// The driver; each of its sub-objects is the driver itself.
  /// </summary>
  public class AgL453x
  {
    private const double SignalFrequency = 1.0e+3, AmplitudeOfRange = 0.4;
    private readonly Dictionary<int, double> ranges = new Dictionary<int, double>();
    private readonly Dictionary<int, double[]> records = new Dictionary<int, double[]>();
    private readonly List<(string Label, AgL453xMeasurementListInstallVoltMeasurementEnum Type, int Channel)> measurements =
      new List<(string, AgL453xMeasurementListInstallVoltMeasurementEnum, int)>();
    private readonly Queue<(int, string)> errors = new Queue<(int, string)>();
    private double sampleRate;
    private int recordSize, windowStart, windowSize, enableMask;
    private bool complete;

    public AgL453x Identity => this;
    public AgL453x Channel => this;
    public AgL453x Acquisition => this;
    public AgL453x WaveformMeasurement => this;
    public AgL453x MeasurementList => this;
    public AgL453x Measurement => this;
    public AgL453x Status => this;
    public AgL453x DriverOperation => this;
    public AgL453x Utility => this;

    public string Identifier => "DigitizerDriverStandIn";
    public string Revision => "1.0 (stand-in)";
    public string Vendor => "Stand-in, no vendor";
    public string InstrumentModel { get; private set; }
    public string InstrumentFirmwareRevision => "Simulation 1.0";
    public string InstrumentManufacturer => "Simulated instrument";
    public bool Simulate { get; private set; }
    public bool Initialized { get; private set; }
    public int SerialPoll => complete && (enableMask & 0x200) != 0 ? 128 : 0;

    /// <summary>
    /// Only an option string with Simulate=true succeeds, and idQuery and reset are ignored; the
    /// real IVI-COM driver instead opens a session to the instrument at resourceName.
    /// </summary>
    public void Initialize(string resourceName, bool idQuery, bool reset, string optionString)
    {
      Simulate = Regex.IsMatch(optionString, @"Simulate\s*=\s*true", RegexOptions.IgnoreCase);
      if (!Simulate)
      {
        throw new InvalidOperationException("Stand-in driver: no instrument can be reached at " + resourceName + "; only Simulate=true runs");
      }
      string model = Regex.Match(optionString, @"Model\s*=\s*([^,\s]*)").Groups[1].Value;
      InstrumentModel = model.Length > 0 ? model : "Simulated digitizer";
      Initialized = true;
    }

    public void Close()
    {
      Initialized = false;
    }

    /// <summary>
    /// Coupling and filter are ignored and only the range is kept per channel, whereas the real
    /// driver applies all of them to the instrument.
    /// </summary>
    public void Configure(string channelList, double range, AgL453xCouplingEnum coupling, AgL453xChannelFilterEnum filter)
    {
      foreach (string channel in channelList.Split(','))
      {
        ranges[int.Parse(channel)] = range;
      }
    }

    /// <summary>
    /// Only sampleRate and recordSize are kept; mode, count, delay and holdOff are ignored, unlike
    /// the real driver, which sends them to the instrument.
    /// </summary>
    public void Configure(double sampleRate, int recordSize, int mode, int count, double delay, double holdOff)
    {
      this.sampleRate = sampleRate;
      this.recordSize = recordSize;
    }

    public void ConfigureMeasurementWindow(int start, int size)
    {
      if (start + size > recordSize)
      {
        errors.Enqueue((-222, "Data out of range; measurement window cut to the record"));
        size = recordSize - start;
      }
      windowStart = start;
      windowSize = size;
    }

    public void DeleteAll()
    {
      measurements.Clear();
    }

    public void InstallVoltMeasurement(string label, AgL453xMeasurementListInstallVoltMeasurementEnum type, int channel, int n)
    {
      measurements.Add((label, type, channel));
    }

    public void Initiate()
    {
      foreach (KeyValuePair<int, double> channel in ranges)
      {
        records[channel.Key] = Enumerable.Range(0, recordSize)
          .Select(i => AmplitudeOfRange * channel.Value * Math.Sin(2 * Math.PI * SignalFrequency * i / sampleRate)).ToArray();
      }
      complete = true;
    }

    public void Abort()
    {
      records.Clear();
      complete = false;
    }

    public void Clear()
    {
      complete = false;
    }

    public void set_Register(AgL453xStatusRegisterEnum register, AgL453xStatusSubRegisterEnum subRegister, int value)
    {
      enableMask = value;
    }

    public AgL453xVerboseResults[] VerboseResult(string label, int n)
    {
      return measurements.Where(m => label == "ALL" || m.Label == label).Select(m => Measure(m.Type, records[m.Channel])).ToArray();
    }

    public void ErrorQuery(ref int errorCode, ref string errorMessage)
    {
      (errorCode, errorMessage) = errors.Count > 0 ? errors.Dequeue() : (0, "No error");
    }

    private AgL453xVerboseResults Measure(AgL453xMeasurementListInstallVoltMeasurementEnum type, double[] record)
    {
      int max = windowStart, min = windowStart;
      for (int i = windowStart; i < windowStart + windowSize; i++)
      {
        max = record[i] > record[max] ? i : max;
        min = record[i] < record[min] ? i : min;
      }
      int a = type == AgL453xMeasurementListInstallVoltMeasurementEnum.AgL453xMeasurementListInstallVoltMeasurementVmin ? min : max;
      AgL453xVerboseResults result = new AgL453xVerboseResults { Result = record[a], Ax = a / sampleRate, Ay = record[a] };
      if (type == AgL453xMeasurementListInstallVoltMeasurementEnum.AgL453xMeasurementListInstallVoltMeasurementVpp)
      {
        result.Result = record[max] - record[min];
        result.Bx = min / sampleRate;
        result.By = record[min];
      }
      return result;
    }
  }
}
