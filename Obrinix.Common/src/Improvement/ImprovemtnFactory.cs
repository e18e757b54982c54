/*
 * Creates a single PELVOVANImprovementImpl the first time Instance is read and returns that same
 * object on every later read.
 */
namespace Obrinix.Common.Improvement
{
    public class ImprovemtnFactory
    {
        private static IImprovement instance = null;

        public static IImprovement Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PELVOVANImprovementImpl();
                }

                return instance;
            }
        }
    }
}
