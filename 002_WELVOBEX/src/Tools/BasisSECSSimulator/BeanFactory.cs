/*
 * Holds the main form, parameters form and communicator in public static fields shared across the
 * whole process.
 */
using WELVOBEX.Tools.BasisSECSSimulator.Forms;
using WELVOBEX.Tools.BasisSECSSimulator.Processor;

namespace WELVOBEX.Tools.BasisSECSSimulator
{
    public class BeanFactory
    {
        /// <summary>
        /// Each field stays null until other code assigns it, because none has an initializer.
        /// </summary>
        public static FrmMain MainForm;
        public static FrmOpenParameters ParametersForm;
        public static Comunicator SECSCom;
    }
}
