using System.Drawing;
using System.Resources;

namespace CalmeVik.GBMMS.Register.Properties
{
    /// <summary>
    /// 强类型资源类
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("CalmeVik.GBMMS.Register.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static Bitmap CalmeVikSoft
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("CalmeVikSoft");
            }
        }
    }
}
