/*
 * Gives the program one shared object through which startup code reports failures, asks for start
 * information and hands back the result. Each raising method fires its event only when a handler
 * is attached, so calling it with no subscribers does nothing.
 */
using System;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{

	public class InitializeEvent  
	{
		private static InitializeEvent _instance;

		/// <summary>
		/// 初始化出现异常事件
		/// </summary>
		public event EventHandler<AsyncEventWithDataArgs<Exception>> InitializeExceptionEvent;

		private InitializeEvent() { }

		public void InitializeExceptionHanpped(Exception ex)
		{
			if (InitializeExceptionEvent != null)
				InitializeExceptionEvent(this, new AsyncEventWithDataArgs<Exception>(ex));
		}

		public static InitializeEvent Instance
		{
			get
			{
				if (_instance == null)
				{
					// Created on the first read of Instance and reused afterwards; the constructor
					// is private, so this is the only way to get one.
					_instance = new InitializeEvent();
				}
				return _instance;
			}
		}

		/// <summary>
		/// 获取信息
		/// </summary>
		public event EventHandler<AsyncEventWithNoDataArgs> InitInfoGetEvent;

		/// <summary>
		/// 获取完信息
		/// </summary>
		public event EventHandler<AsyncEventWithDataArgs<StartInfoCheckError>> InitInfoGetCompleteEvent;

		public void InitInfoGet()
		{
			if (InitInfoGetEvent != null)
				InitInfoGetEvent(null, new AsyncEventWithNoDataArgs(null));
		}

		public void InitInfoGetBack(StartInfoCheckError isGetSuc)
		{
			if (InitInfoGetCompleteEvent != null)
				InitInfoGetCompleteEvent(null, new AsyncEventWithDataArgs<StartInfoCheckError>(isGetSuc));
		}
	}
}
