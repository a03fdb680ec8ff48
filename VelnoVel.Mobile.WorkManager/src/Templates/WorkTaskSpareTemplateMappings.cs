/*
 * Maps one work task spare onto the named fields a PDF template fills, with one entry per spare
 * property and each name prefixed "WorkTaskSpare_".
 */
using System.Collections.Generic;
using VelnoVel.Mobile.Plugins.Pdf;

namespace VelnoVel.Mobile.WorkManager.Templates
{
	public class WorkTaskSpareTemplateMappings : ITemplateMappings<Models.WorkTaskSpare>
	{
		public List<ITemplateField> Create(Models.WorkTaskSpare model)
		{
			// Each entry holds a delegate that reads model when it is invoked, so values reflect
			// the spare at that moment, not at Create. Entries keep the property's own type,
			// nullable ones included, so UnitPrice stays decimal while the three quantities stay
			// double. The ItemType name is fed from ItemTypeString.
			var fields = new List<ITemplateField>
							 {
								 new TemplateField<string>(() => model.AssetTaskCode, "WorkTaskSpare_AssetTaskCode"),
								 new TemplateField<string>(() => model.AssetTaskDescription, "WorkTaskSpare_AssetTaskDescription"),
								 new TemplateField<string>(() => model.ItemCode, "WorkTaskSpare_ItemCode"),
								 new TemplateField<string>(() => model.ItemDescription, "WorkTaskSpare_ItemDescription"),
								 new TemplateField<string>(() => model.ItemTypeString, "WorkTaskSpare_ItemType"),
								 new TemplateField<double?>(() => model.QuantityApproved, "WorkTaskSpare_QuantityApproved"),
								 new TemplateField<double?>(() => model.QuantityRequired, "WorkTaskSpare_QuantityRequired"),
								 new TemplateField<double?>(() => model.QuantityUsed, "WorkTaskSpare_QuantityUsed"),
								 new TemplateField<string>(() => model.SourceCurrencyCode, "WorkTaskSpare_SourceCurrencyCode"),
								 new TemplateField<string>(() => model.SupplierCode, "WorkTaskSpare_SupplierCode"),
								 new TemplateField<string>(() => model.SupplierDescription, "WorkTaskSpare_SupplierDescription"),
								 new TemplateField<string>(() => model.UnitCode, "WorkTaskSpare_UnitCode"),
								 new TemplateField<string>(() => model.UnitDescription, "WorkTaskSpare_UnitDescription"),
								 new TemplateField<decimal?>(() => model.UnitPrice, "WorkTaskSpare_UnitPrice"),
								 new TemplateField<string>(() => model.WarehouseCode, "WorkTaskSpare_WarehouseCode"),
								 new TemplateField<string>(() => model.WarehouseDescription, "WorkTaskSpare_WarehouseDescription"),
								 new TemplateField<string>(() => model.WorkOrderCode, "WorkTaskSpare_WorkOrderCode"),
							 };
			// A fresh list is built on every call, so a caller can filter or extend it without
			// affecting others.
			return fields;
		}

		public static List<ITemplateField> CreateInstance(Models.WorkTask model)
		{
			return new WorkTaskTemplateMappings().Create(model);
		}
	}
}
