/*
 * Adds a WorkOrderDocumentLaunchState table that holds only a document id, with a cascading
 * foreign key to WorkOrderDocuments.
 */
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    public class Migration4DocumentLaunchState : IDataMigrator
    {
        public void RunMigration(IDbConnection cnn)
        {
            cnn.Execute(SqlConstants.SqlCreateTableWorkOrderDocumentsLaunchState);
        }

        private static class SqlConstants
        {
            /// <summary>
            /// DocumentId is neither a key nor unique, so the same document can appear in several
            /// rows.
            /// </summary>
            public const string SqlCreateTableWorkOrderDocumentsLaunchState = @"
CREATE TABLE WorkOrderDocumentLaunchState
(
    DocumentId INTEGER,

    FOREIGN KEY (DocumentId) REFERENCES WorkOrderDocuments (Id) ON DELETE CASCADE
);";
        }
    }
}
