using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using NLog;

namespace Ixtelin_Common
{
    public static class Logger
    {
        /// <summary>
        /// Logs every click on the control's children, and on theirs.
        /// </summary>
        public static void AttachControlLoggers(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                control.Click += (sender, e) => Common._logger.Info("Click: {0} \"{1}\"", control.Name, control.Text);
                AttachControlLoggers(control);
            }
        }

        /// <summary>
        /// Logs the method call that the expression holds, with the values of its arguments, at
        /// the NLog level of the given ordinal.
        /// </summary>
        public static void logExpressionEx<T>(Expression<Action<T>> expression, int level)
        {
            var call = (MethodCallExpression)expression.Body;
            var args = call.Method.GetParameters().Select((parameter, i) =>
                parameter.Name + "=" + Expression.Lambda(call.Arguments[i]).Compile().DynamicInvoke());
            Common._logger.Log(LogLevel.FromOrdinal(level), "{0}.{1}({2})", typeof(T).Name, call.Method.Name, string.Join(", ", args));
        }
    }
}
