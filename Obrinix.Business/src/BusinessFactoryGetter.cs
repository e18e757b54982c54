/*
 * Keeps one process-wide IBusinessFactory in a static field: startup registers it once through
 * CreateInstance, and code afterwards reads it through Instance. Reading before registration
 * throws InvalidOperationException, and so does registering a second time.
 */
#region

using System;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// IBusinessFactory実体を得るためのクラス
    /// </summary>
    public class BusinessFactoryGetter
    {
        private static BusinessFactoryGetter instance;
        private IBusinessFactory businessFactory;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="factory"></param>
        private BusinessFactoryGetter(IBusinessFactory factory)
        {
            businessFactory = factory;
        }

        /// <summary>
        /// IBusinessFactory実体
        /// </summary>
        public static IBusinessFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    throw new InvalidOperationException("CreateInstance is not called.");
                }

                return instance.businessFactory;
            }
        }

        /// <summary>
        /// BusinessFactoryGetterのインスタンスが作成する
        /// </summary>
        /// <param name="factory">IBusinessFactoryの実体</param>
        public static void CreateInstance(IBusinessFactory factory)
        {
            if (instance != null)
            {
                throw new InvalidOperationException("CreateInstance already called.");
            }

            // The factory argument is stored without a null check, so passing null makes Instance
            // return null instead of throwing.
            instance = new BusinessFactoryGetter(factory);
        }
    }
}
