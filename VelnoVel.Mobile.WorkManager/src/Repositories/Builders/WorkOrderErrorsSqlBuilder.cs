/*
 * Builds delete, insert and select statements for the WorkOrderErrors table. Two helpers turn
 * IErrorPath fields into WHERE conditions and append each bound value to a shared parameter list
 * as they emit its '?', so placeholder order and parameter order stay in step. Deletes by path
 * match the path exactly, with null fields meaning IS NULL. Selects treat null fields as no
 * filter, so they also match errors deeper in the path.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    public class WorkOrderErrorsSqlBuilder : SqlBuilderBase
    {
        public SqlBuilderResult CreateDeleteStatement(HashSet<int> ids)
        {
            // One '?' per id; the same unmodified set is enumerated again for the parameter array,
            // so placeholders and values line up.
            var idPlaceholders = string.Join(",", ids.Select(id => "?"));

            var sqlStatement = $"DELETE FROM WorkOrderErrors WHERE Id IN ({idPlaceholders})";

            return new SqlBuilderResult(sqlStatement, ids.Cast<object>().ToArray());
        }

        /// <summary>
        /// All nine conditions are always present. E.g. WorkOrderId 7 with TaskId null gives
        /// "(WorkOrderId = ?) AND (WorkTaskId IS NULL)" with 7 bound, so only errors at exactly
        /// that path level are deleted.
        /// </summary>
        public SqlBuilderResult CreateDeleteStatement(IErrorPath errorPath, ErrorType errorTypeType)
        {
            var parameters = new List<object>();
            var criteria = new List<string>();

            criteria.Add(CreateCriteriaOrDefault("UserProfileConnectionId", errorPath.UserProfileConnectionId, parameters));
            criteria.Add(CreateCriteriaOrDefault("Classification", errorPath.Classification, parameters));
            criteria.Add(CreateCriteriaOrDefault("WorkOrderId", errorPath.WorkOrderId, parameters));
            criteria.Add(CreateCriteriaOrDefault("WorkTaskId", errorPath.TaskId, parameters));
            criteria.Add(CreateCriteriaOrDefault("WorkTaskLabourId", errorPath.LabourId, parameters));
            criteria.Add(CreateCriteriaOrDefault("WorkTaskSpareId", errorPath.SpareId, parameters));
            criteria.Add(CreateCriteriaOrDefault("WorkOrderDowntimeId", errorPath.WorkOrderDowntimeId, parameters));
            criteria.Add(CreateCriteriaOrDefault("DocumentId", errorPath.DocumentId, parameters));
            criteria.Add(CreateCriteriaOrDefault("ErrorType", errorTypeType, parameters));
            
            var whereClause = string.Join(" AND ", criteria);

            var sqlStatement = $"DELETE FROM WorkOrderErrors WHERE {whereClause}";

            return new SqlBuilderResult(sqlStatement, parameters.ToArray());
        }

        public SqlBuilderResult CreateInsertStatement(WorkOrderError error)
        {
            // ModifiedProperties and TrackingState are kept out of the column list along with Id.
            var ignoreProperties = new HashSet<string> { "Id", "ModifiedProperties", "TrackingState" };

            return BuildInsertStatement(error, "WorkOrderErrors", ignoreProperties);
        }

        public SqlBuilderResult CreateSelectStatement(int userProfileConnectionId, IErrorPath errorPath)
        {
            var parameters = new List<object>();
            // Bound first to match the leading placeholder. Each non-null path field then adds "
            // AND (Col = ?)" and its value, evaluated left to right. E.g. with only WorkOrderId 7
            // set, every error of that work order is returned, whatever its task.
            parameters.Add(userProfileConnectionId);

            var sqlStatement = "SELECT * FROM WorkOrderErrors WHERE (UserProfileConnectionId = ?)" +
                            CreateCriteria("Classification", errorPath.Classification, parameters) +
                            CreateCriteria("WorkOrderId", errorPath.WorkOrderId, parameters) +
                            CreateCriteria("WorkTaskId", errorPath.TaskId, parameters) +
                            CreateCriteria("WorkTaskLabourId", errorPath.LabourId, parameters) +
                            CreateCriteria("WorkTaskSpareId", errorPath.SpareId, parameters) +
                            CreateCriteria("DocumentId", errorPath.DocumentId, parameters) +
                            CreateCriteria("WorkOrderDowntimeId", errorPath.WorkOrderDowntimeId, parameters);

            return new SqlBuilderResult(sqlStatement, parameters.ToArray());
        }
        
        /// <summary>
        /// Null adds no parameter and yields IS NULL, since "= NULL" matches no row in SQL.
        /// </summary>
        private string CreateCriteriaOrDefault(string columnName, object value, List<object> parameters)
        {
            var result = "";
            if (value == null)
            {
                result = $"({columnName} IS NULL)";
            }
            else
            {
                result = $"({columnName} = ?)";
                parameters.Add(value);
            }

            return result;
        }

        /// <summary>
        /// Null adds nothing, leaving that column unfiltered.
        /// </summary>
        private string CreateCriteria(string columnName, object value, List<object> parameters)
        {
            var result = "";
            if (value != null)
            {
                result = $" AND ({columnName} = ?)";
                parameters.Add(value);
            }

            return result;
        }
    }
}
