using System;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace Mars.Common.Tools
{
    /// <summary>
    /// Two-way Windows Forms data binding named by expressions.
    /// </summary>
    public static class BindingExtensions
    {
        /// <summary>
        /// Binds the control's property to the source's property, both ways.
        /// </summary>
        public static Binding AddBinding<TControl, TSource, TValue>(this TControl control,
            Expression<Func<TControl, TValue>> controlProperty, TSource source, Expression<Func<TSource, TValue>> sourceProperty)
            where TControl : Control
        {
            var binding = new Binding(MemberName(controlProperty), source, MemberName(sourceProperty), true, DataSourceUpdateMode.OnValidation);
            control.DataBindings.Add(binding);
            return binding;
        }

        private static string MemberName(LambdaExpression expression)
        {
            var body = expression.Body is UnaryExpression ? ((UnaryExpression)expression.Body).Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
