-- Demo data: one department with three employees. Runs after the two schema scripts.

DECLARE @unit int
INSERT INTO [dbo].[OrganisationalUnit] ([organisationalUnitName], [parentOrganisationalUnitID]) VALUES (N'Vertrieb', 0)
SET @unit = SCOPE_IDENTITY()

INSERT INTO [dbo].[User] ([surname], [firstname], [loginName], [entryDate]) VALUES (N'Mustermann', N'Max', N'mmustermann', '20200101')
INSERT INTO [dbo].[User] ([surname], [firstname], [loginName], [entryDate]) VALUES (N'Musterfrau', N'Erika', N'emusterfrau', '20200101')
INSERT INTO [dbo].[User] ([surname], [firstname], [loginName], [entryDate]) VALUES (N'Schmidt', N'Paul', N'pschmidt', '20210401')

INSERT INTO [dbo].[OrganisationalUnit_has_User] ([organisationalUnitID], [userID], [unitUserTypeID], [unitUserLevelID], [priority])
SELECT @unit, [userID], 'NORMAL', 0, 0 FROM [dbo].[User] WHERE [userID] > 0
GO
