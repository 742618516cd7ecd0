/*
 * Holds an empty service class with only a parameterless constructor.
 */
using System.Windows.Forms;
using System.Timers;


namespace TORTENOR
{
    class AutoLogOffService
    {
        public AutoLogOffService()
        {

        }
    }    
  
}
