-- The Lua main app: LuaManager loads this file and calls Main.
function Main()
  print("Lua main app started")
end
