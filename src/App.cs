/*
 * Runs one measurement cycle on a Agilent.AgL453x driver reached through COM interop, in
 * simulation mode, and prints the results to the console. Main reads the driver identity,
 * initializes the session, configures channels 1 and 2 and the acquisition, installs three volt
 * measurements and starts a measurement. If the driver is not simulating, it waits on the status
 * byte. It then prints each verbose result, drains the error queue and closes the driver.
 */
using System;
using Agilent.AgL453x.Interop;

namespace Example2
{
  public class App
  {
    [STAThread]
    public static void Main(string[] args)
    {
      AgL453x drv = null;
      try
      {
        drv = new Agilent.AgL453x.Interop.AgL453xClass();
        // Driver identity can be read before Initialize; the instrument identity fields are read
        // only after it.
        string drvId = drv.Identity.Identifier;
        System.Console.WriteLine("Identifier: {0}", drvId);
        string drvRevision = drv.Identity.Revision;
        System.Console.WriteLine("Revision: {0}", drvRevision);

        string drvVendor = drv.Identity.Vendor;
        System.Console.WriteLine("Vendor: {0}", drvVendor);
        string resource = "TCPIP0::<IP or hostname>::INSTR";
        string optionString = "QueryInstrStatus=false, Simulate=true";
        string driverSetup = "DriverSetup= Model=, Trace=false";
        // The two settings strings are joined with a comma into one options string, giving
        // "QueryInstrStatus=false, Simulate=true,DriverSetup= Model=, Trace=false".
        drv.Initialize(resource, false, true, optionString + "," + driverSetup);
        System.Console.WriteLine("  Driver Initialized");
        string drvInstrumentModel = drv.Identity.InstrumentModel;
        System.Console.WriteLine("InstrumentModel: {0}", drvInstrumentModel);
        string drvInstrumentFirmwareRevision = drv.Identity.InstrumentFirmwareRevision;
        System.Console.WriteLine("InstrumentFirmwareRevision: {0}", drvInstrumentFirmwareRevision);
        string drvInstrumentManufacturer = drv.Identity.InstrumentManufacturer;
        System.Console.WriteLine("InstrumentManufacturer: {0}\n", drvInstrumentManufacturer);
        drv.Channel.Configure("1,2", 8.0, AgL453xCouplingEnum.AgL453xCouplingAc, AgL453xChannelFilterEnum.AgL453xChannelFilter200mhz);
        drv.Acquisition.Configure(2.00e+6, 20000, 0, 10, 0.0, 0.0);
        // The window end of 20000 matches the 20000 passed to Acquisition.Configure above.
        drv.WaveformMeasurement.ConfigureMeasurementWindow(0, 20000);
        // Clearing the list first leaves only the three measurements installed below, so "ALL"
        // returns just those.
        drv.WaveformMeasurement.MeasurementList.DeleteAll();
        drv.WaveformMeasurement.MeasurementList.InstallVoltMeasurement("VMAX1", AgL453xMeasurementListInstallVoltMeasurementEnum.AgL453xMeasurementListInstallVoltMeasurementVmax, 1,1);
        drv.WaveformMeasurement.MeasurementList.InstallVoltMeasurement("VMIN1", AgL453xMeasurementListInstallVoltMeasurementEnum.AgL453xMeasurementListInstallVoltMeasurementVmin, 1,1);
        drv.WaveformMeasurement.MeasurementList.InstallVoltMeasurement("VPP1", AgL453xMeasurementListInstallVoltMeasurementEnum.AgL453xMeasurementListInstallVoltMeasurementVpp, 1,1);
        // The measurement is aborted and the status cleared before Initiate, so the serial-poll
        // wait below starts from a cleared status.
        drv.Measurement.Abort();
        drv.Status.Clear();
        drv.Measurement.Initiate();

        int event_status;
        if (!drv.DriverOperation.Simulate)
        {
          drv.Status.set_Register(AgL453xStatusRegisterEnum.AgL453xStatusRegisterStatus, AgL453xStatusSubRegisterEnum.AgL453xStatusSubRegisterQ, 0x200);

          // Polls with no timeout until the serial-poll value reaches 128 or more.
          do
          {
            event_status = drv.Status.SerialPoll;
          } while (event_status < 128);
        }

        AgL453xVerboseResults[] results = drv.WaveformMeasurement.MeasurementList.VerboseResult("ALL", 2);

        for (int i = 0; i < results.Length; i++)
        {
          System.Console.WriteLine("Result: {0}", results[i].Result);
          System.Console.WriteLine("RcCode: {0}", results[i].Rcode);
          System.Console.WriteLine("Ax1: {0}", results[i].Ax);
          System.Console.WriteLine("Ay1: {0}", results[i].Ay);
          System.Console.WriteLine("Bx1: {0}", results[i].Bx);
          System.Console.WriteLine("By1: {0}", results[i].By);
          System.Console.WriteLine("");
        }

        // Starting at -1 makes the loop query at least once; it stops when ErrorQuery reports code
        // 0.
        int errCode = -1;
        string errMessage = null;
        System.Console.WriteLine("");
        while (errCode != 0)
        {
          drv.Utility.ErrorQuery(ref errCode, ref errMessage);

          System.Console.WriteLine("ErrorQuery: {0}, {1}", errCode, errMessage);
        }
      }
      catch (Exception exp)
      {
        System.Console.WriteLine(exp.Message);            
      }
      finally
      {
        // Close runs only when Initialize succeeded, so an exception before it skips closing.
        if (drv != null && drv.Initialized)
        {
          drv.Close();
          System.Console.WriteLine("  Driver Closed");
        }
      }
      System.Console.WriteLine("\nDone - Press Enter to Exit");
      System.Console.ReadLine();
    }
  }
}
