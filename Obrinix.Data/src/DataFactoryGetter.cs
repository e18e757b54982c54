/*
 * Keeps one process-wide IDataFactory behind static members. CreateInstance must run once before
 * Instance is read: Instance throws InvalidOperationException while nothing is stored, and a
 * second CreateInstance call throws as well.
 */
namespace Obrinix.Data
{
    public class DataFactoryGetter
    {
        /// <summary>
        /// Stays null until CreateInstance runs. Both static members test it to decide whether
        /// setup has already happened.
        /// </summary>
        private static DataFactoryGetter instance;
        private IDataFactory dataFactory;

        private DataFactoryGetter(IDataFactory dataFactory)
        {
            this.dataFactory = dataFactory;
        }

        public static IDataFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    throw new System.InvalidOperationException("CreateInstance is not called.");
                }
                return instance.dataFactory;
            }
        }

        public static void CreateInstance(IDataFactory dataFactory)
        {
            if (instance != null)
            {
                throw new System.InvalidOperationException("CreateInstance already called.");
            }
            instance = new DataFactoryGetter(dataFactory);
        }
    }
}
