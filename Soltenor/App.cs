using System.Windows;

namespace Soltenor
{
    public class App : Application
    {
    }
}
