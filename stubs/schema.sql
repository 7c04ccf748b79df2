CREATE TABLE Users (Id PRIMARY KEY, UserName, Connected, ConnectionId);
CREATE TABLE PrivateMessages (Id INTEGER PRIMARY KEY, FromId, FromConnId, FromName, ToId, ToConnId, ToName, Message, Timestamp);
CREATE TABLE GroupMessages (Id INTEGER PRIMARY KEY, FromName, FromId, ToGroupId, Message, Timestamp);
