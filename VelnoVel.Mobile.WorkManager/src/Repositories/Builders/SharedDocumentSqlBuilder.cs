/*
 * Builds the parameterised query that lists one user connection's shared documents ordered by
 * name, with an optional search filter.
 */
using System;
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    public class SharedDocumentSqlBuilder : SqlBuilderBase
    {

        public static SqlBuilderResult CreateFetchDocumentsSelectSql(int userProfileConnectionId, string searchTerm)
        {
            const string orderBySql = @"
ORDER BY S.Name";
            SqlBuilderResult sqlResult;
            // A null or empty term means no filtering, so only the connection id is bound.
            if (string.IsNullOrEmpty(searchTerm))
            {
                sqlResult = new SqlBuilderResult(
                    $@"
                SELECT 
                    S.*
                FROM 
                    SharedDocuments S
                WHERE
                    (S.UserProfileConnectionId = ?){orderBySql}", userProfileConnectionId);
            }
            else
            {
                // The term is wrapped in % wildcards for a contains match, so "pump" becomes
                // "%pump%". That value is bound three times after the connection id, once for each
                // ? in the Code, Description and Name LIKE clauses.
                string searchString = String.Format(System.Globalization.CultureInfo.InvariantCulture, "%{0}%", searchTerm);

                sqlResult = new SqlBuilderResult(
                    $@"
                SELECT 
                    S.*
                FROM 
                    SharedDocuments S
                WHERE
                    (S.UserProfileConnectionId = ?)
 AND ((S.Code LIKE ?) OR (S.Description LIKE ?) OR (S.Name LIKE ?)){orderBySql}", 
userProfileConnectionId, searchString, searchString, searchString);
            }
            return sqlResult;
        }
    }
}
