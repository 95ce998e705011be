/*
 * Combines predicate expressions into one lambda joined with AndAlso; an empty list yields c =>
 * true.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Mibevex.Sun.Shared.Utilities
{
    public class ExpressionHandler : ExpressionVisitor
    {
        public ParameterExpression Target { get; set; }
        public ParameterExpression Replacement { get; set; }

        /// <summary>
        /// Matches by reference, so only that exact ParameterExpression instance is replaced.
        /// </summary>
        protected override Expression VisitParameter(ParameterExpression node)
        {
            if (node == Target)
                return this.Replacement;

            return base.VisitParameter(node);
        }

        public static Expression<Func<T, bool>> AddExpression<T>(IList<Expression<Func<T, bool>>> list)
        {
            Expression<Func<T, bool>> expr;
            if (list.Count == 0)
                expr = c => true;
            else if (list.Count == 1)
                expr = list[0];
            else
            {
                expr = list[0];
                // Joins from left to right, e.g. [a, b, c] becomes (a && b) && c.
                for (int i = 1; i < list.Count; i++)
                {
                    expr = ExpressionHandler.AndExpression(expr, list[i]);
                }
            }

            return expr;
        }

        /// <summary>
        /// Each lambda has its own parameter object, so the visitor swaps right's parameter for
        /// left's before joining; otherwise the combined body would reference a parameter the new
        /// lambda does not declare.
        /// </summary>
        public static Expression<Func<T, bool>> AndExpression<T>(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            var visitor = new ExpressionHandler { Target = right.Parameters[0], Replacement = left.Parameters[0] };
            var visitedBody = visitor.Visit(right.Body);

            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(left.Body, visitedBody), left.Parameters);
        }
    }    
}
