/*
 * Reads the property path of a lambda such as x => x.Name or x => x.Address.City.
 */
using System;
using System.Linq.Expressions;

namespace _cyneVo
{
    public static class ReflectionHelpers
    {
        public static string GetPropertyFullName<T>(Expression<Func<T, object>> exp)
        {
            Expression body = exp.Body;
            // A value-type property is boxed to object by a Convert node.
            if (body is UnaryExpression unary)
                body = unary.Operand;

            string name = "";
            for (var member = body as MemberExpression; member != null; member = member.Expression as MemberExpression)
                name = name.Length == 0 ? member.Member.Name : member.Member.Name + "." + name;
            return name;
        }
    }
}
