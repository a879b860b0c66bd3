using System.Windows;

namespace FlightRecordViewer
{
    public partial class App : Application
    {
    }
}
